/*
 * Drives the sign-in page. Tap handlers move focus into the user-name and password entries and
 * toggle password masking. The login button trims and checks both entries, and only when both are
 * non-empty does the asynchronous login run. That login builds a form-encoded password-grant body,
 * checks connectivity, shows a loader popup and posts through HttpClientBase. On a token it saves
 * a session row through App.Database, then pushes the change-password page or the
 * security-question page, closing the popup on every exit path. Two other taps push the
 * registration and recovery pages.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydeVex.Models;
using Newtonsoft.Json;
using Syncfusion.SfPicker.XForms;
using Plugin.Connectivity;
using SydeVex.Repository;
using SydeVex.Views;

namespace SydeVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        readonly SaveLoginResponse loginDetails;

        readonly HttpClientBase httpClientBase;

        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            httpClientBase = new HttpClientBase();
            loginDetails = App.Database.GetLoginUser();
            NavigationPage.SetHasNavigationBar(this, false);
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryGrayBackgroundColor"];
            // Only on iOS are the two entry frames fixed at 40 units tall; other platforms keep
            // the height the XAML layout gives them.
            if (Device.RuntimePlatform == "iOS")
            {
                firstFrame.HeightRequest = 40;
                secondFrame.HeightRequest = 40;
            }

        }
        private void Auth_Tapped(object sender, EventArgs e)
        {
        }

        private void User_Name_Tapped(object sender, EventArgs e)
        {
            txtEmail.Focus();
        }

        private void Password_Tapped(object sender, EventArgs e)
        {
            txtPassword.Focus();
        }

        /// <summary>
        /// Flips masking on the password entry and swaps the tapped image between hide.png while
        /// text is visible and show.png while it is masked.
        /// </summary>
        private void Password_Show_Hide_Tapped(Object sender, EventArgs e)
        {
            Image image = sender as Image;
            if (txtPassword.IsPassword)
            {
                txtPassword.IsPassword = false;
                image.Source = "hide.png";
            }
            else
            {
                txtPassword.IsPassword = true;
                image.Source = "show.png";
            }

        }

        void Login_Button_Clicked(object sender, EventArgs e)
        {
            // Trimming writes back into the entries, so a value of only spaces becomes empty and
            // fails the checks below; the user name is checked first, so with both empty only its
            // alert shows.
            txtEmail.Text = txtEmail.Text == null ? string.Empty : txtEmail.Text.Trim();
            txtPassword.Text = txtPassword.Text == null ? string.Empty : txtPassword.Text.Trim();
            if (this.txtEmail.Text == string.Empty)
            {
                CommonLib.alertbox("Please Enter User Name");
                txtEmail.Focus();
            }
            else if (this.txtPassword.Text == string.Empty)
            {
                CommonLib.alertbox("Please Enter Password");
                txtPassword.Focus();
            }
            else
                Login();
        }

        async void Login()
        {
            try
            {
                // Both values are percent-escaped so characters such as & or = cannot split the
                // form fields; for example a password a&b is sent as a%26b.
                string postData = "username=" + Uri.EscapeDataString(txtEmail.Text) + "&password=" + Uri.EscapeDataString(txtPassword.Text) + "&client_id=ClientWebsite&grant_type=password";
                // Connectivity is checked before the loader popup opens, so the offline path has
                // no popup to close.
                if (!CommonLib.checkconnection())
                {
                    await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                    return;
                }
                await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup(), true);
                LoginResponse result = await httpClientBase.Login(ApiUrl.BaseUrl + "token", postData);
                // An empty or missing access_token counts as rejected credentials and shows the
                // shared login error message.
                if (!string.IsNullOrEmpty(result.access_token))
                {

                    txtEmail.Text = "";
                    txtPassword.Text = "";

                    #region LoginResponse
                    // The session row pairs the response's expires_in with the local sign-in time
                    // in logged_in_time and keeps both tokens.
                    SaveLoginResponse saveLoginResponse = new SaveLoginResponse
                    {
                        access_token = result.access_token,
                        user_name = result.UserName,
                        account_id = result.AccountId,
                        refresh_token = result.refresh_token,
                        password=this.txtPassword.Text,
                        expires_in =result.expires_in,
                        logged_in_time =DateTime.Now

                    };
                    App.Database.SaveLoggedUser(saveLoginResponse);
                    #endregion
                    LoaderPopup.CloseAllPopup();
                    // A null IsTempPassword would throw here and land in the catch below; the user
                    // name reaches ChangePasswordPage through a static field set before that page
                    // is created.
                    if (result.IsTempPassword.ToLower() == "y")
                    {
                        ChangePasswordPage.user_name = result.UserName;
                        await Application.Current.MainPage.Navigation.PushAsync(new ChangePasswordPage());
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PushAsync(new ChooseSecurityQuestions());
                    }

                }
                else
                {
                    LoaderPopup.CloseAllPopup();
                    await this.DisplayAlert("", CommonLib.loginErrorMsg, "Ok");
                }
            }
            catch (Exception ex)
            {
                // A failed request, a null response or any other exception closes the loader and
                // shows the exception text.
                LoaderPopup.CloseAllPopup();
                await Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }
        }
    
        /// <summary>
        /// Both navigation taps push without awaiting, so the handler returns before the new page
        /// appears.
        /// </summary>
        void Register_Button_Tapped(Object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new RegisterPage());

        }
        void Forgot_Password_Tapped(Object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new ForgotPassword());

        }

        void userImg_Tapped(object sender, EventArgs e)
        {
            txtEmail.Focus();
        }

        void passImg_Tapped(object sender, EventArgs e)
        {
            txtPassword.Focus();
        }

    }
}
