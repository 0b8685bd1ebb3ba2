/*
 * A pop-up offers two radio groups, one for sort order and one for transaction type, and saves
 * each group's chosen row label into shared static strings. Each option row is a StackLayout whose
 * Image child carries the selection state in its BindingContext: "1" means selected and "0" means
 * not. Tapping a row clears the group's current "1" and marks the tapped row instead. The
 * constructor restores the marks by matching the saved strings against the row labels. Apply
 * copies the marked labels back into the strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletedFilterPage : Rg.Plugins.Popup.Pages.PopupPage
    {

        /// <summary>
        /// Static, so the values outlive each page instance and are read again by the next
        /// constructor. They hold a row label such as "Amount"; empty means nothing has been saved
        /// yet.
        /// </summary>
        public static string getSortOption = string.Empty;
        public static string getFilterOption = string.Empty;

        /// <summary>
        /// _sortImages holds the sort-by images and _filterImages the transaction-type images, both
        /// in layout order.
        /// </summary>
        private List<Image> _sortImages = new List<Image>();
        private List<Image> _filterImages = new List<Image>();

        public CompletedFilterPage()
        {
            InitializeComponent();

            // Only on iOS is the Apply button given a fixed width of 100.
            if (Device.RuntimePlatform == "iOS")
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


            // Each row's children are the Image at index 0 and the Label at index 1. For example,
            // a saved "Payee Name" matches img3's row, which is then drawn filled.
            if (!String.IsNullOrEmpty(getSortOption))
            {
                for(int i = 0; i < _sortImages.Count; i++)
                {
                    StackLayout stack = _sortImages[i].Parent as StackLayout;

                    if (stack != null)
                    {
                        IList<View> children = stack.Children;

                        Label label = children[1] as Label;
                        Image img = children[0] as Image;

                        if (label != null)
                        {
                            if(label.Text == getSortOption)
                            {
                                img.Source = "ic_radio_filled.png";
                                // The "1" marker is what Apply and the tap handlers search for.
                                img.BindingContext = "1";
                            }
                        }
                    }
                }
            }

            if (!String.IsNullOrEmpty(getFilterOption))
            {
                for (int i = 0; i < _filterImages.Count; i++)
                {
                    StackLayout stack = _filterImages[i].Parent as StackLayout;

                    if (stack != null)
                    {
                        IList<View> children = stack.Children;

                        Label label = children[1] as Label;
                        Image img = children[0] as Image;

                        if (label != null)
                        {
                            if (label.Text == getFilterOption)
                            {
                                img.Source = "ic_radio_filled.png";
                                img.BindingContext = "1";
                            }
                        }
                    }
                }
            }
        }

        void Cancel_Button_Clicked(object sender, EventArgs e)
        {
            // Cancel leaves both static values untouched, so the earlier choices stay in effect.
            App.Current.MainPage.Navigation.PopPopupAsync();
        }

        void Apply_Button_Clicked(object sender, EventArgs e)
        {
            // The tap handlers keep at most one "1" per group. The marked image's ClassId picks
            // the matching row in sortingGrid, so ClassId "2" gives the label "Amount".
            Image getImage = _sortImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();

            if(getImage != null)
            {
                StackLayout stack = sortingGrid.Children.Where(c => c.ClassId == getImage.ClassId).SingleOrDefault() as StackLayout;
                Label selectedLabel = stack.Children[1] as Label;

                getSortOption = selectedLabel.Text;
            }

            Image getImage1 = _filterImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();

            if (getImage1 != null)
            {
                StackLayout stack = sortingGrid1.Children.Where(c => c.ClassId == getImage1.ClassId).SingleOrDefault() as StackLayout;
                Label selectedLabel = stack.Children[1] as Label;

                getFilterOption = selectedLabel.Text;
            }

            // The panel closes only if at least one group has a mark. A group with no mark keeps
            // its previously saved value.
            if (getImage != null || getImage1 != null)
            {
                App.Current.MainPage.Navigation.PopPopupAsync();
            }
        }

        /// <summary>
        /// The sender is the row StackLayout, because the recognizer is attached to the row.
        /// Re-tapping the selected row clears it and then refills it, so it stays selected.
        /// </summary>
        private void Image_Radio_Tapped(object sender, EventArgs e)
        {
            Image getImage = _sortImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();

            if(getImage != null)
            {
                getImage.Source = "ic_radio_blank.png";
                getImage.BindingContext = "0";

            }


            StackLayout stack = sender as StackLayout;
            IList<View> children = stack.Children;

            Image selectImage = children[0] as Image;
            selectImage.Source = "ic_radio_filled.png";
            selectImage.BindingContext = "1";
        }

        /// <summary>
        /// Same steps as Image_Radio_Tapped, applied to the transaction-type group.
        /// </summary>
        private void Image_Radio_Tapped1(object sender, EventArgs e)
        {

            Image getImage = _filterImages.Where(l => l.BindingContext.ToString() == "1").SingleOrDefault();

            if (getImage != null)
            {
                getImage.Source = "ic_radio_blank.png";
                getImage.BindingContext = "0";

            }


            StackLayout stack = sender as StackLayout;
            IList<View> children = stack.Children;

            Image selectImage = children[0] as Image;
            selectImage.Source = "ic_radio_filled.png";
            selectImage.BindingContext = "1";
        }
    }
}
