/*
 * Lets a signed-in client change their password and then signs them out. The constructor starts an
 * unawaited fetch that stores the client's e-mail address in the static emailAddress field. Three
 * identical TextChanged handlers make the button accept taps only while all three entries hold
 * text. Change_Password_Clicked trims the entries, validates them and then calls ChangePassword.
 * ChangePassword builds a form body from the stored login record and the entries, posts it, and on
 * success clears the saved login and pushes LoginPage.
 */
using SydeVex.Models;
using SydeVex.Repository;
using SydeVex.Views;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SydeVex.Repository.CommonLib;

namespace SydeVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        HttpClientBase httpClientBase = new HttpClientBase();
        public static string user_name = "";
        /// <summary>
        /// Read from the local database when the page is constructed, before the constructor body
        /// runs; its account_id and user_name are used for both the client lookup and the change
        /// request.
        /// </summary>
        SaveLoginResponse getLoginDetails = App.Database.GetLoginUser();
        /// <summary>
        /// Static, so the value is shared across page instances. ChangePassword waits for
        /// clientLookup before it sends this.
        /// </summary>
        public static string emailAddress = string.Empty;
        Task clientLookup;
        public ChangePasswordPage()
        {
            InitializeComponent();
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryGrayBackgroundColor"];
            NavigationPage.SetHasNavigationBar(this, false);
            upperLbl.Margin = new Thickness(0, 30, 0, 10);
            // Not awaited, so the page shows and accepts input while the lookup is still running.
            clientLookup = GetClientDetails();
        }
        private async Task GetClientDetails()
        {
            // With no connection, the lookup is skipped silently and emailAddress keeps its
            // current value.
            if (!CommonLib.checkconnection())
                return;
            var result = await httpClientBase.GetClientDetails(ApiUrl.BaseUrl + "api/clients/" + getLoginDetails.account_id);
            ClientDetails clientDetails = result.FirstOrDefault();
            if (clientDetails != null)
            {
                emailAddress = clientDetails.EmailAddress;
            }
            else
            {
                await DisplayAlert("", "Error retrieving client data", "OK");
            }
        }

        /// <summary>
        /// Wired to the current-password entry. Setting InputTransparent instead of IsEnabled
        /// leaves the button looking the same but ignores taps until all three entries are
        /// non-empty.
        /// </summary>
        private void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtNewPswrd.Text) && !string.IsNullOrEmpty(txtCurrentPswrd.Text) && !string.IsNullOrEmpty(txtConfirmNewPswrd.Text))
            {
                changePasswordBtn.InputTransparent = false;
            }
            else
            {
                changePasswordBtn.InputTransparent = true;
            }
        }

        /// <summary>
        /// Same rule, wired to the new-password entry.
        /// </summary>
        private void Handle_TextChanged1(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtNewPswrd.Text) && !string.IsNullOrEmpty(txtCurrentPswrd.Text) && !string.IsNullOrEmpty(txtConfirmNewPswrd.Text))
            {
                changePasswordBtn.InputTransparent = false;
            }
            else
            {
                changePasswordBtn.InputTransparent = true;
            }
        }

        /// <summary>
        /// Same rule, wired to the confirm entry.
        /// </summary>
        private void Handle_TextChanged2(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtNewPswrd.Text) && !string.IsNullOrEmpty(txtCurrentPswrd.Text) && !string.IsNullOrEmpty(txtConfirmNewPswrd.Text))
            {
                changePasswordBtn.InputTransparent = false;
            }
            else
            {
                changePasswordBtn.InputTransparent = true;
            }
        }

        async void Change_Password_Clicked(object sender, EventArgs e)
        {
            // Assigning the trimmed text back fires TextChanged again. A field holding only spaces
            // becomes empty here, but the button stays tappable until the next check runs.
            txtNewPswrd.Text = txtNewPswrd.Text == null ? string.Empty : txtNewPswrd.Text.Trim();
            txtCurrentPswrd.Text = txtCurrentPswrd.Text == null ? string.Empty : txtCurrentPswrd.Text.Trim();
            txtConfirmNewPswrd.Text = txtConfirmNewPswrd.Text == null ? string.Empty : txtConfirmNewPswrd.Text.Trim();
            // The same-as-current check runs only when a current password was entered.
            if (!string.IsNullOrEmpty(txtCurrentPswrd.Text))
            {
                if (txtCurrentPswrd.Text == txtNewPswrd.Text)
                {
                    await Application.Current.MainPage.DisplayAlert("", "The new Password can not be the same as the Current Password.", "OK");
                    txtNewPswrd.Focus();
                    return;
                }
            }
            // Format and match checks; a new password that is empty after trimming fails the format.
            if (!CheckValidPassword(txtNewPswrd.Text))
            {
                await Application.Current.MainPage.DisplayAlert("", "Your Password should include one uppercase letter, one special character, and should be at least 8 characters in length", "OK");
                txtNewPswrd.Focus();
                return;
            }
            else if(txtNewPswrd.Text != txtConfirmNewPswrd.Text)
            {
                await Application.Current.MainPage.DisplayAlert("", "New password and confirm password not matched.", "OK");
                txtConfirmNewPswrd.Focus();
                return;
            }
            // Not awaited, so this handler returns while the request is still running.
            ChangePassword();
        }

        private async void ChangePassword()
        {
            try
            {
                // Takes the last eight characters, so a 12-character id sends characters 4
                // through 11. An id shorter than eight throws, and the catch below handles it.
                string lastEightAccountId = getLoginDetails.account_id.Substring(getLoginDetails.account_id.Length - 8);

                await clientLookup;
                // Values are URL-encoded into the form body.
                var formString = "emailAddress=" + Uri.EscapeDataString(emailAddress ?? "") +
                   "&lastEightAccountId=" + lastEightAccountId +
                   "&userName=" + Uri.EscapeDataString(getLoginDetails.user_name) +
                   "&oldPassword=" + Uri.EscapeDataString(txtCurrentPswrd.Text) +
                   "&newPassword=" + Uri.EscapeDataString(txtNewPswrd.Text);
                if (!CommonLib.checkconnection())
                {
                    await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                    return;
                }
                // The loader is closed again in the success, error, non-OK and exception branches.
                await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                var result = await httpClientBase.ChangePassword(ApiUrl.BaseUrl + "useraccess/passwordchange", formString);
                // Each pair holds the HTTP response as Key and the parsed body as Value.
                foreach (var item in result)
                {
                    if (item.Key.StatusCode == HttpStatusCode.OK)
                    {
                        if (item.Value != null)
                        {

                            if (item.Value.HasErrors == false)
                            {
                                LoaderPopup.CloseAllPopup();
                                await DisplayAlert("", changePasswordSuccessMsg, "OK");
                                // Clearing the stored login before opening LoginPage is what signs
                                // the user out.
                                App.Database.ClearLoginDetails();
                                await Navigation.PushAsync(new LoginPage());
                            }
                            else
                            {
                                LoaderPopup.CloseAllPopup();
                                // Only the first error message returned by the server is shown.
                                await this.DisplayAlert("", item.Value.Errors[0].Message, "OK");
                            }
                        }
                        else
                        {
                            LoaderPopup.CloseAllPopup();
                            await this.DisplayAlert("", "Something went wrong, Please try again later.", "OK");
                        }
                    }
                    else if (item.Key.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        LoaderPopup.CloseAllPopup();
                        CommonLib.UnAuthorize();
                    }
                    else
                    {
                        LoaderPopup.CloseAllPopup();
                        await this.DisplayAlert("", "Something went wrong, Please try again later.", "OK");
                    }

                }
            }
            catch (Exception ex)
            {
                LoaderPopup.CloseAllPopup();
                await Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }

        }
    }
}
