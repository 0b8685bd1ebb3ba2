/*
 * Lets a user request a password reset by user name. The constructor sets up the page and starts
 * GetPhoneNumber, which fills getPhoneNumber from brand data in the background. The Send button
 * trims and checks the entry, then ForgotPasswordMethod posts the user name, shows a loader popup
 * while waiting and reports the outcome. A success without warnings opens the login page, while a
 * warning or a server error shows a customer support message built from getPhoneNumber.
 */
using SydeVex.Models;
using SydeVex.Repository;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPage
    {
        readonly HttpClientBase httpClientBase;
        /// <summary>
        /// Stays empty until the brand data request returns a non-empty phone number, and the
        /// support message uses whatever value it holds when a response arrives.
        /// </summary>
        public string getPhoneNumber = string.Empty;
        public ForgotPassword()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            httpClientBase = new HttpClientBase();
            Title = "Forgot Password";
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = (Color)Application.Current.Resources["PrimaryGrayBackgroundColor"];
            if (Device.RuntimePlatform == "iOS") {
                firstFrame.HeightRequest = 40;
            }
            // Not awaited, so the page is shown while the number is still loading.
            GetPhoneNumber();
        }

        #region Get BrandData
        private async void GetPhoneNumber()
        {
            if (!CommonLib.checkconnection()) {
                await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK"); return;
            }
            var result = await httpClientBase.GetBrandData();
            if (!string.IsNullOrEmpty(result.PhoneNumber)) {
                getPhoneNumber = result.PhoneNumber;
            }
        }
        #endregion
        #region GoTo Login Page
        private void Back_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        #endregion
        private void Send_Button_Clicked(object sender, EventArgs e)
        {
            // Writing the trimmed text back makes a whitespace-only entry count as empty, and "
            // bob " is sent as "bob".
            txtEmail.Text = txtEmail.Text == null ? string.Empty : txtEmail.Text.Trim();
            if (txtEmail.Text == string.Empty) {
                CommonLib.alertbox("Please Enter User Name");
                txtEmail.Focus();
            } else {
                ForgotPasswordMethod();
            }
        }

        private void User_Name_Tapped(object sender, EventArgs e)
        {
            txtEmail.Focus();
        }

        #region ForgotPassword
        private async void ForgotPasswordMethod()
        {
            try {
                // Re-enabled in the finally block, which also runs on the early return when there
                // is no connection.
                sendBtn.IsEnabled = false;
                var postData = "userName=" + Uri.EscapeDataString(txtEmail.Text);
                if (!CommonLib.checkconnection()) {
                    await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK"); return;
                }

                // Pushed only after the connectivity check, so the offline path has no popup to
                // close.
                await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());
                var result = await httpClientBase.ForgotPassword(ApiUrl.BaseUrl + "useraccess/lostpassword", postData);
                // Every status produces a message, and only a success without warnings also
                // navigates to LoginPage; any other status asks the user to call support.
                if (result.Keys != null) {
                    string customerSupportMessage = "Please call customer support (" + getPhoneNumber + ") to reset your password";
                    foreach (var item in result) {
                        if (item.Key.IsSuccessStatusCode) {
                            if (!item.Value.HasWarnings) {
                                string message = "An email has been sent containing the temporary password";
                                LoaderPopup.CloseAllPopup();
                                await DisplayAlert("", message, "OK");
                                await Navigation.PushAsync(new LoginPage());
                            } else {
                                LoaderPopup.CloseAllPopup();
                                await DisplayAlert("", customerSupportMessage, "OK");
                            }
                        } else {
                            LoaderPopup.CloseAllPopup();
                            await DisplayAlert("", customerSupportMessage, "OK");
                        }
                    }
                }
            } catch (Exception ex) {
                LoaderPopup.CloseAllPopup();
                // Shows the whole exception text, stack trace included.
                await Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            } finally {
                sendBtn.IsEnabled = true;
            }
        }
        #endregion
    }
}
