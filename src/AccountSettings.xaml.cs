/*
 * Drives a tabbed account settings page: the constructor fills the state list, checks the
 * connection and, when online, loads the client's details and addresses into the first tab. Each
 * tab label handler highlights its own label, rechecks the connection, shows only its content view
 * and then loads that tab's data. When offline, the offline notice replaces the content views. The
 * fields' change handlers compare the current inputs with stored get* snapshot fields. They make
 * the update and reset buttons tappable only when something differs, and they do this only while
 * addressLoaded is true. The security question pickers work the same way for the save button, and they
 * refuse a question that is already chosen in another slot.
 */
using SydeVex.CustomControls;
using SydeVex.Models;
using SydeVex.Repository;
using SydeVex.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfPicker.XForms;
using Rg.Plugins.Popup.Extensions;

namespace SydeVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountSettings : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and kept for the life of the page instance.
        /// </summary>
        private readonly HttpClientBase httpClientBase;
        /// <summary>
        /// Read once from the local database at construction, so a login change later is not
        /// reflected on this page instance.
        /// </summary>
        private readonly SaveLoginResponse loginDetails;
        private Dictionary<string, string> _dictionarySecurityQuestions = new Dictionary<string, string>();

        public AccountSettings()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            httpClientBase = new HttpClientBase();
            // Must run after InitializeComponent, because the lines below touch the XAML-named
            // controls, which exist only after that call.
            loginDetails = App.Database.GetLoginUser();
            firstLbl.TextColor = Color.Black;
            // Each entry ends with the two-letter code in parentheses.
            // pickerState_SelectedIndexChanged depends on this fixed "Name (XX)" shape to cut out
            // the code.
            pickerState.Items.Add("Alabama (AL)");
            pickerState.Items.Add("Alaska (AK)");
            pickerState.Items.Add("Arizona (AZ)");
            pickerState.Items.Add("Arkansas (AR)");
            pickerState.Items.Add("California (CA)");
            pickerState.Items.Add("Colorado (CO)");
            pickerState.Items.Add("Connecticut (CT)");
            pickerState.Items.Add("Delaware (DE)");
            pickerState.Items.Add("Florida (FL)");
            pickerState.Items.Add("Georgia (GA)");
            pickerState.Items.Add("Hawaii (HI)");
            pickerState.Items.Add("Idaho (ID)");
            pickerState.Items.Add("Illinois (IL)");
            pickerState.Items.Add("Indiana (IN)");
            pickerState.Items.Add("Iowa (IA)");
            pickerState.Items.Add("Kansas (KS)");
            pickerState.Items.Add("Kentucky (KY)");
            pickerState.Items.Add("Louisiana (LA)");
            pickerState.Items.Add("Maine (ME)");
            pickerState.Items.Add("Maryland (MD)");
            pickerState.Items.Add("Massachusetts (MA)");
            pickerState.Items.Add("Michigan (MI)");
            pickerState.Items.Add("Minnesota (MN)");
            pickerState.Items.Add("Mississippi (MS)");
            pickerState.Items.Add("Missouri (MO)");
            pickerState.Items.Add("Montana (MT)");
            pickerState.Items.Add("Nebraska (NE)");
            pickerState.Items.Add("Nevada (NV)");
            pickerState.Items.Add("New Hampshire (NH)");
            pickerState.Items.Add("New Jersey (NJ)");
            pickerState.Items.Add("New Mexico (NM)");
            pickerState.Items.Add("New York (NY)");
            pickerState.Items.Add("North Carolina (NC)");
            pickerState.Items.Add("North Dakota (ND)");
            pickerState.Items.Add("Ohio (OH)");
            pickerState.Items.Add("Oklahoma (OK)");
            pickerState.Items.Add("Oregon (OR)");
            pickerState.Items.Add("Pennsylvania (PA)");
            pickerState.Items.Add("Rhode Island (RI)");
            pickerState.Items.Add("South Carolina (SC)");
            pickerState.Items.Add("South Dakota (SD)");
            pickerState.Items.Add("Tennessee (TN)");
            pickerState.Items.Add("Texas (TX)");
            pickerState.Items.Add("Utah (UT)");
            pickerState.Items.Add("Vermont (VT)");
            pickerState.Items.Add("Virginia (VA)");
            pickerState.Items.Add("Washington (WA)");
            pickerState.Items.Add("West Virginia (WV)");
            pickerState.Items.Add("Wisconsin (WI)");
            pickerState.Items.Add("Wyoming (WY)");
            authOptionLayout.IsVisible = false;
            // Offline at construction, the notice replaces both the tab row and the first tab, and
            // no data is requested.
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
                horizontalLayout.IsVisible = false;
                firstContentView.IsVisible = false;
            }
            else
            {
                horizontalLayout.IsVisible = true;
                firstContentView.IsVisible = true;
                // The first tab is shown by default, so its data is loaded up front rather than
                // waiting for a tap on firstLbl.
                GetClientDetails();
                GetAddresses();
                // These three flags start false only on the online path; the offline branch does
                // not assign them.
                check1 = false;
                check2 = false;
                check3 = false;
            }
        }

        /// <summary>
        /// Only column 0 gets a custom row: its text is wrapped in a QuestionData and shown through
        /// an ItemView. Rows in any other column keep the picker's default view.
        /// </summary>
        private void Handle_OnPickerItemLoaded(object sender, PickerViewEventArgs e)
        {
            if (e.Column == 0)
            {
                var item = new QuestionData { Text = e.Item.ToString() };

                e.View = new ItemView(item);
            }
        }

        private void Frame_Dropdown_Tapped(object sender, EventArgs e)
        {
            // The visible frame stands in for the picker, so tapping it moves focus to
            // pickerState, which opens its item list.
            pickerState.Focus();
        }

        private void pickerState_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The state code is taken from the last three characters. For "New York (NY)"
            // Substring gives "NY)", and removing the final character leaves "NY" for
            // chooseStateLbl.
            string str = pickerState.Items[pickerState.SelectedIndex];
            string stateCode = str.Substring(str.Length - 3);
            chooseStateLbl.Text = stateCode.Remove(stateCode.Length - 1);
            // The same change test appears in every address field handler. Keep them in step if a
            // field is added.
            if (addressLoaded == true)
            {
                // Only the digits are compared, so "(555) 010-0199" becomes "5550100199" and
                // formatting alone never counts as a change. Empty or null text compares as the
                // empty string.
                string phoneText = !string.IsNullOrEmpty(txtPhone.Text) ? string.Join("", txtPhone.Text.ToCharArray().Where(Char.IsDigit)) : string.Empty;
                // The buttons stay tappable if any single field differs from its stored get*
                // value. Typing a change and then undoing it makes them untappable again.
                if ((getCity == txtCity.Text) && (getEmail == txtEmail.Text) && (getPhone == phoneText) && (getZipCode == txtPinCode.Text) && (getAddress1 == txtAddress1.Text) && (getAddress2 == txtAddress2.Text) && (getState == chooseStateLbl.Text))
                {
                    // InputTransparent makes a button ignore taps while it stays visible, so
                    // nothing can be submitted or reset without a change.
                    updateBtn.InputTransparent = true; resetBtn.InputTransparent = true;
                }
                else
                {
                    updateBtn.InputTransparent = false; resetBtn.InputTransparent = false;
                }
            }
        }

        /// <summary>
        /// Async void so it can await the loader popup. The label colors change before the
        /// connection check, so the tab looks selected even when offline.
        /// </summary>
        private async void firstLbl_Tapped(object sender, EventArgs e)
        {
            firstLbl.TextColor = Color.FromHex("#000000");
            secondLbl.TextColor = Color.FromHex("#666666");
            thirdLbl.TextColor = Color.FromHex("#666666");
            fourLbl.TextColor = Color.FromHex("#666666");
            // Offline, all four content views are hidden in favour of the notice. The tab row's
            // visibility is left as it is.
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
                firstContentView.IsVisible = false;
                secondContentView.IsVisible = false;
                thirdContentView.IsVisible = false;
                fourthContentView.IsVisible = false;
            }
            else
            {
                // Cleared before the reload, so any field updates made during it do not toggle the
                // update and reset buttons.
                addressLoaded = false;
                NoInternetContentView.IsVisible = false;
                firstContentView.IsVisible = true;
                secondContentView.IsVisible = false;
                thirdContentView.IsVisible = false;
                fourthContentView.IsVisible = false;
                // The popup is pushed and awaited before the two loads are started.
                await Application.Current.MainPage.Navigation.PushPopupAsync(new Views.LoaderPopup(), true);
                GetClientDetails();
                GetAddresses();
            }
        }
        /// <summary>
        /// Same pattern as firstLbl_Tapped, but with no loader popup and no addressLoaded reset, and it
        /// loads the bank details.
        /// </summary>
        private void secondLbl_Tapped(object sender, EventArgs e)
        {
            firstLbl.TextColor = Color.FromHex("#666666");
            secondLbl.TextColor = Color.FromHex("#000000");
            thirdLbl.TextColor = Color.FromHex("#666666");
            fourLbl.TextColor = Color.FromHex("#666666");
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
                firstContentView.IsVisible = false;
                secondContentView.IsVisible = false;
                thirdContentView.IsVisible = false;
                fourthContentView.IsVisible = false;
            }
            else
            {
                NoInternetContentView.IsVisible = false;
                firstContentView.IsVisible = false;
                secondContentView.IsVisible = true;
                thirdContentView.IsVisible = false;
                fourthContentView.IsVisible = false;
                GetBankDetails();
            }
        }
        /// <summary>
        /// Same pattern again, for the account names tab, and it loads its data through
        /// GetAccountDetails.
        /// </summary>
        private void thirdLbl_Tapped(object sender, EventArgs e)
        {
            firstLbl.TextColor = Color.FromHex("#666666");
            secondLbl.TextColor = Color.FromHex("#666666");
            thirdLbl.TextColor = Color.FromHex("#000000");
            fourLbl.TextColor = Color.FromHex("#666666");
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
                firstContentView.IsVisible = false;
                secondContentView.IsVisible = false;
                thirdContentView.IsVisible = false;
                fourthContentView.IsVisible = false;
            }
            else
            {
                NoInternetContentView.IsVisible = false;
                firstContentView.IsVisible = false;
                secondContentView.IsVisible = false;
                thirdContentView.IsVisible = true;
                fourthContentView.IsVisible = false;
                GetAccountDetails();
            }
        }
        /// <summary>
        /// The security tab keeps authOptionLayout hidden whatever the platform, then loads the
        /// questions.
        /// </summary>
        private void fourLbl_Tapped(object sender, EventArgs e)
        {
            firstLbl.TextColor = Color.FromHex("#666666");
            secondLbl.TextColor = Color.FromHex("#666666");
            thirdLbl.TextColor = Color.FromHex("#666666");
            fourLbl.TextColor = Color.FromHex("#000000");
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
                firstContentView.IsVisible = false;
                secondContentView.IsVisible = false;
                thirdContentView.IsVisible = false;
                fourthContentView.IsVisible = false;
            }
            else
            {
                NoInternetContentView.IsVisible = false;
                firstContentView.IsVisible = false;
                secondContentView.IsVisible = false;
                thirdContentView.IsVisible = false;
                fourthContentView.IsVisible = true;
                authOptionLayout.IsVisible = false;
                if (Device.RuntimePlatform == "Android")
                {
                    authOptionLayout.IsVisible = false;
                }
                else
                {
                }
                GetSecurityQuestions();
                // questionsLoaded records whether _loadSecurityQuestions holds any entries at the moment
                // GetSecurityQuestions returns. With zero entries it is false.
                if (_loadSecurityQuestions.Count == 0)
                {
                    questionsLoaded = false;
                }
                else
                {
                    questionsLoaded = true;
                }
            }
        }
        /// <summary>
        /// Each of the address field handlers below repeats the full comparison across all seven
        /// fields, not just the field that raised the event, so any one edit re-evaluates the whole
        /// form.
        /// </summary>
        private void Phone_Number_Text_Changed(object sender, EventArgs e)
        {
            if (addressLoaded == true)
            {
                string phoneText = !string.IsNullOrEmpty(txtPhone.Text) ? string.Join("", txtPhone.Text.ToCharArray().Where(Char.IsDigit)) : string.Empty;
                if ((getCity == txtCity.Text) && (getEmail == txtEmail.Text) && (getPhone == phoneText) && (getZipCode == txtPinCode.Text) && (getAddress1 == txtAddress1.Text) && (getAddress2 == txtAddress2.Text) && (getState == chooseStateLbl.Text))
                {
                    updateBtn.InputTransparent = true; resetBtn.InputTransparent = true;
                }
                else
                {
                    updateBtn.InputTransparent = false; resetBtn.InputTransparent = false;
                }
            }
        }
        /// <summary>
        /// Same full comparison, raised by the city field.
        /// </summary>
        private void City_Text_Changed(object sender, EventArgs e)
        {
            if (addressLoaded == true)
            {
                string phoneText = !string.IsNullOrEmpty(txtPhone.Text) ? string.Join("", txtPhone.Text.ToCharArray().Where(Char.IsDigit)) : string.Empty;
                if ((getCity == txtCity.Text) && (getEmail == txtEmail.Text) && (getPhone == phoneText) && (getZipCode == txtPinCode.Text) && (getAddress1 == txtAddress1.Text) && (getAddress2 == txtAddress2.Text) && (getState == chooseStateLbl.Text))
                {
                    updateBtn.InputTransparent = true; resetBtn.InputTransparent = true;
                }
                else
                {
                    updateBtn.InputTransparent = false; resetBtn.InputTransparent = false;
                }
            }
        }
        /// <summary>
        /// Same full comparison, raised by the email field.
        /// </summary>
        private void Email_Text_Changed(object sender, EventArgs e)
        {
            if (addressLoaded == true)
            {
                string phoneText = !string.IsNullOrEmpty(txtPhone.Text) ? string.Join("", txtPhone.Text.ToCharArray().Where(Char.IsDigit)) : string.Empty;
                if ((getCity == txtCity.Text) && (getEmail == txtEmail.Text) && (getPhone == phoneText) && (getZipCode == txtPinCode.Text) && (getAddress1 == txtAddress1.Text) && (getAddress2 == txtAddress2.Text) && (getState == chooseStateLbl.Text))
                {
                    updateBtn.InputTransparent = true; resetBtn.InputTransparent = true;
                }
                else
                {
                    updateBtn.InputTransparent = false; resetBtn.InputTransparent = false;
                }
            }
        }
        /// <summary>
        /// Same full comparison, raised by the first address line.
        /// </summary>
        private void Address1_Text_Changed(object sender, EventArgs e)
        {
            if (addressLoaded == true)
            {
                string phoneText = !string.IsNullOrEmpty(txtPhone.Text) ? string.Join("", txtPhone.Text.ToCharArray().Where(Char.IsDigit)) : string.Empty;
                if ((getCity == txtCity.Text) && (getEmail == txtEmail.Text) && (getPhone == phoneText) && (getZipCode == txtPinCode.Text) && (getAddress1 == txtAddress1.Text) && (getAddress2 == txtAddress2.Text) && (getState == chooseStateLbl.Text))
                {
                    updateBtn.InputTransparent = true; resetBtn.InputTransparent = true;
                }
                else
                {
                    updateBtn.InputTransparent = false; resetBtn.InputTransparent = false;
                }
            }
        }
        /// <summary>
        /// Same full comparison, raised by the second address line.
        /// </summary>
        private void Address2_Text_Changed(object sender, EventArgs e)
        {
            if (addressLoaded == true)
            {
                string phoneText = !string.IsNullOrEmpty(txtPhone.Text) ? string.Join("", txtPhone.Text.ToCharArray().Where(Char.IsDigit)) : string.Empty;
                if ((getCity == txtCity.Text) && (getEmail == txtEmail.Text) && (getPhone == phoneText) && (getZipCode == txtPinCode.Text) && (getAddress1 == txtAddress1.Text) && (getAddress2 == txtAddress2.Text) && (getState == chooseStateLbl.Text))
                {
                    updateBtn.InputTransparent = true; resetBtn.InputTransparent = true;
                }
                else
                {
                    updateBtn.InputTransparent = false; resetBtn.InputTransparent = false;
                }
            }
        }
        private void Reset_Auth_Clicked(object sender, EventArgs e)
        {
        }
        private void fingerPrintSwitch_Toggled(object sender, EventArgs e)
        {

        }
        private void OnAuthenticate1()
        {

        }
        private void OnAuthenticate(object sender, EventArgs e)
        {
        }

        private void noneSwitch_Toggled(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Each question label toggles its own picker open or closed. A second tap while the picker
        /// is open closes it.
        /// </summary>
        private void chooseQstn3_Tapped(object sender, System.EventArgs e)
        {
            chooseQstn3.IsOpen = !chooseQstn3.IsOpen;
        }

        private void chooseQstn1_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
        }
        private void chooseQstn2_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
        }
        private void chooseQstn3_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
        }
        private void chooseQstn2_Tapped(object sender, System.EventArgs e)
        {
            chooseQstn2.IsOpen = !chooseQstn2.IsOpen;
        }
        private void chooseQstn1_Tapped(object sender, System.EventArgs e)
        {
            chooseQstn1.IsOpen = !chooseQstn1.IsOpen;
        }

        /// <summary>
        /// Handles a new choice in the first question picker. It keeps the three question labels
        /// distinct and updates whether the save button accepts taps.
        /// </summary>
        private async void chooseQstn1_SelectedIndexChanged(object sender, EventArgs e)
        {
            {
                // Comparing with the other two labels stops the same question from filling two
                // slots. On a clash the alert is awaited and the method returns, leaving
                // chooseQstn1Lbl and the save button unchanged.
                if (chooseQstn2Lbl.Text == chooseQstn1.SelectedItem.ToString() || chooseQstn3Lbl.Text == chooseQstn1.SelectedItem.ToString())
                {
                    await Application.Current.MainPage.DisplayAlert("", "Question already selected, Please select another option.", "OK");
                    chooseQstn1Lbl.Focus();
                    return;
                }
                else
                {
                    var selectedValue = chooseQstn1.SelectedItem.ToString();
                    // When SelectedItem is the picker's item collection itself rather than one
                    // entry, ToString yields the collection's type name. That value is skipped so
                    // the label keeps its previous text.
                    if (selectedValue != "System.Collections.ObjectModel.ObservableCollection`1[System.Object]")
                    {
                        chooseQstn1Lbl.Text = selectedValue;
                    }
                    // Save accepts taps only when at least one of the three labels or answers
                    // differs from the getQstn1–getQstn3 and getAns1–getAns3 snapshot. Restoring
                    // all of them makes it untappable again.
                    if ((getQstn2 == chooseQstn2Lbl.Text) && (getQstn1 == chooseQstn1Lbl.Text) && (getQstn3 == chooseQstn3Lbl.Text) && getAns1 == txtAns1.Text && getAns2 == txtAns2.Text && getAns3 == txtAns3.Text)
                    {
                        saveBtn.InputTransparent = true;
                    }
                    else
                    {
                        saveBtn.InputTransparent = false;
                    }
                }
            }
        }
    }
}
