/*
 * Shows a pop-up with two radio groups, one for transaction type and one for sort order, where
 * each radio is an Image whose BindingContext string "1" marks it selected and "0" blank. The
 * constructor restores earlier choices by matching row label text against the two static strings.
 * Tap handlers move the "1" mark within one group. Apply turns each marked image back into its
 * row's label text, stores that in the statics and closes the pop-up.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydeVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulesFilterPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Static, so the last applied label text outlives this page and is restored the next time
        /// the page is created; empty means nothing to restore.
        /// </summary>
        public static string getSortOption = string.Empty;
        public static string getFilterOption = string.Empty;

        /// <summary>
        /// Sort radios in row order Date, Amount, Payee Name, Status; _filterImages holds the
        /// transaction-type radios All, Deposits, Fee, Payment.
        /// </summary>
        System.Collections.Generic.List<Image> _sortImages = new System.Collections.Generic.List<Image>();
        System.Collections.Generic.List<Image> _filterImages = new System.Collections.Generic.List<Image>();
        public SchedulesFilterPage()
        {
            InitializeComponent();
            if(Device.RuntimePlatform == Device.iOS)
            {
                applyBtn.WidthRequest = 100;
            }
            _sortImages.Add(img1);
            _sortImages.Add(img2);
            _sortImages.Add(img3);
            _sortImages.Add(img4);

            _filterImages.Add(firstImage);
            _filterImages.Add(secondImage);
            _filterImages.Add(thirdImage);
            _filterImages.Add(fourthImage);

            // Each image's parent is its row, with the image at child 0 and the label at child 1.
            // For example, a stored "Amount" matches the row of img2, so only img2 is filled and
            // marked "1", and the others keep their "0" from XAML.
            if(!string.IsNullOrEmpty(getSortOption))
            {
                for(int i = 0; i < _sortImages.Count; i++)
                {
                    if(_sortImages[i].Parent is StackLayout stackLayout)
                    {
                        var children = stackLayout.Children;
                        var childLabel = children[1] as Label;
                        var childImage = children[0] as Image;
                        if(childLabel != null)
                        {
                            if(childLabel.Text == getSortOption)
                            {
                                childImage.Source = "ic_radio_filled.png";
                                childImage.BindingContext = "1";
                            }
                        }
                    }
                }
            }
            if(!string.IsNullOrEmpty(getFilterOption))
            {
                for(int i = 0; i < _filterImages.Count; i++)
                {
                    if(_filterImages[i].Parent is StackLayout stackLayout)
                    {
                        var children = stackLayout.Children;
                        var childLabel = children[1] as Label;
                        var childImage = children[0] as Image;
                        if(childLabel != null)
                        {
                            if(childLabel.Text == getFilterOption)
                            {
                                childImage.Source = "ic_radio_filled.png";
                                childImage.BindingContext = "1";
                            }
                        }
                    }
                }
            }
        }

        void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync();
        }

        void Apply_Button_Clicked(object sender, EventArgs e)
        {
            // SingleOrDefault expects at most one "1" in the group, which the tap handlers keep by
            // clearing the old mark before setting a new one.
            Image getImage = _sortImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();
            if (getImage != null)
            {
                // Image and row share the same ClassId, "1" to "4", so for example img3 with "3"
                // finds the third row, whose label gives "Payee Name".
                StackLayout stack = sortingGrid.Children.Where(c => c.ClassId == getImage.ClassId).SingleOrDefault() as StackLayout;
                getSortOption = (stack.Children[1] as Label).Text;
                // The pop-up closes here when a sort radio is marked, and the type group is then
                // read on its own.
                Application.Current.MainPage.Navigation.PopPopupAsync();
            }

            Image getImage1 = _filterImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();
            if (getImage1 != null)
            {
                StackLayout stack = sortingGrid1.Children.Where(c => c.ClassId == getImage1.ClassId).SingleOrDefault() as StackLayout;
                getFilterOption = (stack.Children[1] as Label).Text;
                // Closes the pop-up unless the sort choice already did.
                if (getImage == null)
                    Application.Current.MainPage.Navigation.PopPopupAsync();
            }
        }

        void Image_Radio_Tapped(object sender, EventArgs e)
        {
            // Clears the group's current mark first, so at most one image in it reads "1".
            Image getImage = _sortImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();
            if(getImage != null)
            {
                getImage.Source = "ic_radio_blank.png";
                getImage.BindingContext = "0";
            }

            // Sender is the tapped row, because the tap recognizer is attached to the row
            // StackLayout rather than to the image.
            StackLayout stackLayout = sender as StackLayout;
            var children = stackLayout.Children;
            var childImage = children[0] as Image;
            childImage.Source = "ic_radio_filled.png";
            childImage.BindingContext = "1";
        }

        void Image_Radio_Tapped1(object sender, EventArgs e)
        {
            // Same steps as Image_Radio_Tapped, applied to the transaction-type group.
            Image getImage = _filterImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();
            if (getImage != null)
            {
                getImage.Source = "ic_radio_blank.png";
                getImage.BindingContext = "0";
            }

            StackLayout stackLayout = sender as StackLayout;
            var children = stackLayout.Children;
            var childImage = children[0] as Image;
            childImage.Source = "ic_radio_filled.png";
            childImage.BindingContext = "1";
        }
    }
}
