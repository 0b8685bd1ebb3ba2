/*
 * Runs a sign-up form for an existing customer. TextChanged handlers keep the user name, account
 * number and SSN entries within their limits, and two tap handlers switch password masking on and
 * off. The sign-up click trims every entry and runs its checks in a fixed order. At the first
 * failure it shows an alert, focuses that field and stops. Only after all checks pass does it call
 * Register, which posts the values, logs a "Signup" event on success and opens the login page. The
 * three limit fields are shared by the TextChanged caps and the click checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using SydeVex.Models;
using SydeVex.Repository;
using Rg.Plugins.Popup.Extensions;
using SydeVex.Views;


namespace SydeVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        /// <summary>
        /// These limits are upper bounds in the TextChanged handlers. The click handler also treats
        /// the account number and SSN limits as minimums, so an accepted value has exactly 16 and 4
        /// characters.
        /// </summary>
        int restrictSSNNo = 4;
        int restrictAccountNo = 16;
        int restrictUserName = 20;
        /// <summary>
        /// Created once in the constructor and used by Register for both the register call and the
        /// log call.
        /// </summary>
        readonly HttpClientBase httpClientBase;
        public RegisterPage()
        {
            InitializeComponent();
            httpClientBase = new HttpClientBase();
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = (Color)Application.Current.Resources["PrimaryGrayBackgroundColor"];
            // Only on iOS does every entry frame get a fixed height of 40; other platforms keep
            // the XAML sizing.
            if (Device.RuntimePlatform == Device.iOS)
            {
                firstFrame.HeightRequest = 40;
                secondFrame.HeightRequest = 40;
                thirdFrame.HeightRequest = 40;
                fourFrame.HeightRequest = 40;
                fiveFrame.HeightRequest = 40;
                sevenFrame.HeightRequest = 40;
            }
        }
        private void txtUserName_TextChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            var val = entry.Text; //get Entry Value
            // Only the final character is dropped, wherever the caret was. Setting entry.Text
            // raises TextChanged again, so a 22-character paste becomes 21 and then 20 before the
            // handler stops.
            if (val.Length > restrictUserName)
            {
                val = val.Remove(val.Length - 1); // remove last char
                entry.Text = val; //Set the Old value
            }
        }
        private void OnSSNTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            var val = entry.Text; //get Entry Value
            // Same cap as the user name handler, with a limit of 4; repeated firing trims a long
            // paste down to 4 characters.
            if (val.Length > restrictSSNNo)
            {
                val = val.Remove(val.Length - 1); // remove last char
                entry.Text = val; //Set the Old value
            }
        }
        private void OnAccountNoChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            var val = entry.Text; //get Entry Value
            // Same cap with a limit of 16, so the click handler's minimum-length check leaves 16
            // as the only accepted length.
            if (val.Length > restrictAccountNo)
            {
                val = val.Remove(val.Length - 1); // remove last char
                entry.Text = val; //Set the Old value
            }
        }
      
        private async void Signup_Button_Clicked(object sender, EventArgs e)
        {
            // The trimmed values are written back so the checks and Register read the same text.
            // Null becomes empty, so no later length check sees null.
            txtUserName.Text = txtUserName.Text == null ? string.Empty : txtUserName.Text.Trim();
            txtVerifyUserName.Text = txtVerifyUserName.Text == null ? string.Empty : txtVerifyUserName.Text.Trim();
            txtPassword.Text = txtPassword.Text == null ? string.Empty : txtPassword.Text.Trim();
            txtVerifyPassword.Text = txtVerifyPassword.Text == null ? string.Empty : txtVerifyPassword.Text.Trim();
            txtAccountNo.Text = txtAccountNo.Text == null ? string.Empty : txtAccountNo.Text.Trim();
            txtSSN.Text = txtSSN.Text == null ? string.Empty : txtSSN.Text.Trim();

            // Checks run top to bottom. Each failure alerts, focuses the field and returns, so the
            // user sees only one problem per tap.
            if (txtUserName.Text == string.Empty)
            {
                Repository.CommonLib.alertbox("Please Enter User Name");
                txtUserName.Focus();
                return;
            }
            if (!string.IsNullOrEmpty(txtUserName.Text) )
            {
                if (txtUserName.Text.Contains("'"))
                {
                    Repository.CommonLib.alertbox(" Please do not include an apostrophe in you username.");
                    txtUserName.Focus();
                    return;
                }
            }

            // A user name of exactly 16 characters, all digits, is refused; this is the same form
            // as the account number.
            if (txtUserName.Text.Length == restrictAccountNo)
            {
                if(Repository.CommonLib.IsDigitsOnly(txtUserName.Text))
                {
                    Repository.CommonLib.alertbox("You can not take 16 digits as your user name");
                    txtUserName.Focus();
                    return;
                }
            }
            if (!string.IsNullOrEmpty(txtUserName.Text))
            {
                // Exact, case-sensitive comparison of the two trimmed values.
                if (txtUserName.Text != txtVerifyUserName.Text)
                {
                    // Because this alert is awaited, focus moves to the field only after the user
                    // dismisses it.
                    await Application.Current.MainPage.DisplayAlert("", "User Name and Verify User Name not matched.", "OK");
                    txtVerifyUserName.Focus();
                    return;
                }
            }
            if (txtPassword.Text == string.Empty)
            {
                Repository.CommonLib.alertbox("Please Enter Password");
                txtPassword.Focus();
                return;
            }
            if (!string.IsNullOrEmpty(txtPassword.Text))
            {
                // The alert text states the expected rule; CheckValidPassword decides whether the
                // password meets it.
                if (!Repository.CommonLib.CheckValidPassword(txtPassword.Text))
                {
                    await Application.Current.MainPage.DisplayAlert("", "Your Password should include one uppercase letter, one special character, and should be at least 8 characters in length", "OK");
                    txtPassword.Focus();
                    return;
                }
                if (txtPassword.Text != txtVerifyPassword.Text)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Password and Verify Password not matched.", "OK");
                    txtVerifyPassword.Focus();
                    return;
                }
            }
           
            if (txtAccountNo.Text == string.Empty)
            {
                Repository.CommonLib.alertbox("Please Enter Account Number");
                txtAccountNo.Focus();
                return;
            }
            if (!string.IsNullOrEmpty(txtAccountNo.Text))
            {
                // Values shorter than 16 are rejected here; anything longer was already cut back
                // by OnAccountNoChanged.
                if (txtAccountNo.Text.Length < restrictAccountNo)
                {
                    await Application.Current.MainPage.DisplayAlert("", "The Account Number must be 16 characters long.", "OK");
                    txtAccountNo.Focus();
                    return;
                }
            }
            if (txtSSN.Text == string.Empty)
            {
                Repository.CommonLib.alertbox("Please Enter SSN");
                txtSSN.Focus();
                return;
            }
            if (!string.IsNullOrEmpty(txtSSN.Text))
            {
                // Works the same way as the account number check, with a length of 4.
                if (txtSSN.Text.Length < restrictSSNNo)
                {
                    await Application.Current.MainPage.DisplayAlert("", "The SSN must be 4 characters long.", "OK");
                    txtSSN.Focus();
                    return;
                }
            }         
            // Register handles its own errors in its own catch, and this handler returns without
            // waiting for it.
            Register();           
        }

        private void Password_Show_Hide_Tapped(object sender, EventArgs e)
        {
            var show_hide = sender as Image;
            // Icons follow the state: hide.png while the text is visible, show.png while it is
            // masked. This matches the XAML start of IsPassword true with show.png.
            if (txtPassword.IsPassword)
            {
                txtPassword.IsPassword = false;
                show_hide.Source = "hide.png";
            }
            else
            {
                txtPassword.IsPassword = true;
                show_hide.Source = "show.png";
            }
        }
        private void Password_Show_Hide_Tapped1(object sender, EventArgs e)
        {
            // Same toggle as the handler above, applied to the verify-password entry.
            var show_hide = sender as Image;
            if (txtVerifyPassword.IsPassword)
            {
                txtVerifyPassword.IsPassword = false;
                show_hide.Source = "hide.png";
            }
            else
            {
                txtVerifyPassword.IsPassword = true;
                show_hide.Source = "show.png";
            }
        }

        private async void Register()
        {
            try
            {
                // Builds key=value pairs joined by "&" from the trimmed entries, each URL-encoded;
                // zipCode is sent with an empty value.
                var postData = "userName=" + Uri.EscapeDataString(txtUserName.Text) +
                    "&password=" + Uri.EscapeDataString(txtPassword.Text) +
                    "&accountId=" + Uri.EscapeDataString(txtAccountNo.Text) +
                    "&lastFourSSN=" + Uri.EscapeDataString(txtSSN.Text) +
                    "&zipCode="  ;
                // When offline, only the noInternet alert is shown and no loader popup is opened.
                if (!Repository.CommonLib.checkconnection())
                {
                    await Application.Current.MainPage.DisplayAlert("", Repository.CommonLib.noInternet, "OK");
                }
                else
                {
                    // Loading popup
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup(), true);

                    // An empty Errors list means the registration succeeded.
                    var result = await httpClientBase.Register(ApiUrl.BaseUrl + "Register", postData);

                    if (result.Errors.Count == 0)
                    {
                        // The log call is awaited while the loader is still shown. The popup is
                        // closed before each alert so the alert is not hidden behind it.
                        await httpClientBase.Log(ApiUrl.BaseUrl + "useraccess/userlogininfo", txtUserName.Text, "Signup");
                        // First close loader popup
                        LoaderPopup.CloseAllPopup();

                        await DisplayAlert("", Repository.CommonLib.registerSuccessMsg, "OK");

                        await Navigation.PushAsync(new LoginPage());
                    }
                    else
                    {
                        // First close loader popup
                        LoaderPopup.CloseAllPopup();

                        // Only the first error message is shown, even when several are returned.
                        await DisplayAlert("", result.Errors[0].Message, "OK");
                    }
                }
            }
            catch (Exception e)
            {
                // First close loader popup
                LoaderPopup.CloseAllPopup();

                // Anything thrown by the connectivity check, popup, post, log or navigation ends
                // up here. CloseAllPopup runs even if no popup was opened, and the full exception
                // text is shown.
                await Application.Current.MainPage.DisplayAlert("", e.ToString(), "OK");
            }
        }

        private void Login_Btn_Tapped(object sender, EventArgs e)
        {
            // Pushes a new LoginPage onto the navigation stack without awaiting it.
            Navigation.PushAsync(new LoginPage());
        }
    }
}
