/*
 * Drives the account settings page: it loads the client's address and bank details into the page's
 * fields, submits address and contact changes, and changes the password. Every method checks
 * connectivity first, and each except GetAddresses pushes a LoaderPopup, which the handled
 * outcomes then close. An address change runs as a chain: GetCompanyIdentifier passes the branding
 * identifier to UpdateAddressDetails. On success that calls UpdateClientDetails, which then
 * reloads the client and address data. loginDetails supplies the account id and user name used in
 * URLs and form bodies.
 */
using SydeVex.Dtos;
using SydeVex.Enums;
using SydeVex.Models;
using SydeVex.Repository;
using SydeVex.Views;
using Rg.Plugins.Popup.Extensions;
using RedCorners.Forms;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydeVex
{
    public partial class AccountSettings : ContentPage
    {
        /// <summary>
        /// Pushes no loader of its own but closes all popups in both outcomes, so it also dismisses
        /// the loader a caller pushed before calling it, as UpdateClientDetails does.
        /// </summary>
        private async void GetAddresses()
        {
            if (!CommonLib.checkconnection())
            {
                await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                return;
            }
            AddressDto address = await httpClientBase.GetAddress();

            if (address != null)
            {
                LoaderPopup.CloseAllPopup();

                // Empty or null parts become "" and are written both to the visible field and to a
                // get* field, so the page keeps the loaded values apart from later edits.
                txtAddress1.Text = getAddress1 = string.IsNullOrEmpty(address.Line1) ? "" : address.Line1;
                txtAddress2.Text = getAddress2 = string.IsNullOrEmpty(address.Line2) ? "" : address.Line2;
                txtCity.Text = getCity = string.IsNullOrEmpty(address.City) ? "" : address.City;
                txtPinCode.Text = getZipCode = string.IsNullOrEmpty(address.Zipcode) ? "" : address.Zipcode;
                chooseStateLbl.Text = getState = string.IsNullOrEmpty(address.State) ? "" : address.State;
                // addressLoaded is set only when an address was actually returned.
                addressLoaded = true;
                // The country is stored but not shown in any control here.
                getCountry = string.IsNullOrEmpty(address.Country) ? "" : address.Country;
            }
            else
            {
                LoaderPopup.CloseAllPopup();
                await DisplayAlert("", "There was an error retrieving the address data", "OK");
            }
            // Runs after both success and failure, so the update and reset buttons ignore touches
            // once loading ends.
            updateBtn.InputTransparent = true;
            resetBtn.InputTransparent = true;
        }

        private async void GetBankDetails()
        {
            if (!CommonLib.checkconnection())
            {
                await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                return;
            }
            await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

            // Only the first element of the returned list is read, both for its errors and for its
            // data; an empty list, as for a client with no bank account, leaves the fields blank.
            var result = await httpClientBase.GetBankDetails(ApiUrl.BaseUrl + $"api/clients/{loginDetails.account_id}/bankaccounts");
            if (result.Count == 0)
            {
                LoaderPopup.CloseAllPopup();
                return;
            }

            // An empty errors list means success; otherwise only the first error's message is
            // shown.
            if (result[0].errors.Count == 0)
            {
                LoaderPopup.CloseAllPopup();

                txtBankName.Text = result[0].bankName;
                var getAccountNumber = result[0].accountNumber;
                if (!string.IsNullOrEmpty(getAccountNumber))
                {
                    // Keeps the last four characters and replaces the rest with asterisks:
                    // "123456789" (length 9) gives "6789" plus five "*", shown as "*****6789".
                    var getUnMaskedAccountNo = getAccountNumber.Substring(getAccountNumber.Length - 4);
                    var maskedAccountNo = $"{string.Concat(Enumerable.Repeat("*", getAccountNumber.Length - 4))}{getUnMaskedAccountNo}";
                    txtBankAccountNo.Text = maskedAccountNo;
                }
                txtBankRoutingNo.Text = result[0].routingNumber;
                // The service sends the type as a string code: "1" maps to Checking, "2" to
                // Savings, and "0" or any other value to None.
                chooseBankAccountTypeLbl.Text = result[0].accountType == "0" ? BankAccountAccountType.None.ToString() :
                    result[0].accountType == "1" ? BankAccountAccountType.Checking.ToString() :
                    result[0].accountType == "2" ? BankAccountAccountType.Savings.ToString() :
                    BankAccountAccountType.None.ToString();
            }
            else
            {
                LoaderPopup.CloseAllPopup();
                await DisplayAlert("", result[0].errors[0].Message, "OK");
            }
        }
       
        private async void ChangePassword()
        {
            try
            {
                // The last eight characters of the account id are sent as lastEightAccountId; for
                // example "ABCDEFGH1234" gives "EFGH1234".
                var lastEightAccountId = loginDetails.account_id.Substring(loginDetails.account_id.Length - 8);
                // The form-style body pairs the email, that id, the user name, and the current and
                // new passwords as typed in the fields, each URL-encoded.
                var postData = "emailAddress=" + Uri.EscapeDataString(emailAddress ?? "") + "&lastEightAccountId=" + lastEightAccountId + "&userName=" + Uri.EscapeDataString(loginDetails.user_name) + "&oldPassword=" + Uri.EscapeDataString(txtCurrentPswrd.Text) + "&newPassword=" + Uri.EscapeDataString(txtNewPswrd.Text);

                if (!CommonLib.checkconnection())
                {
                    await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                    return;
                }
                await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                var result = await httpClientBase.ChangePassword(ApiUrl.BaseUrl + $"useraccess/passwordchange", postData);
                // Each response/body pair is handled on its own; as in the address methods, only
                // 401 goes to UnAuthorize.
                foreach (KeyValuePair<HttpResponseMessage, ChangePasswordResponse> item in result)
                {
                    if (item.Key.StatusCode == HttpStatusCode.OK)
                    {
                        if (item.Value != null)
                        {
                            if (item.Value.Errors.Count == 0)
                            {
                                LoaderPopup.CloseAllPopup();
                                await DisplayAlert("", CommonLib.changePasswordSuccessMsg, "OK");
                                // Stored login details are cleared before the main page is
                                // replaced with a fresh login page, so the user has to sign in
                                // again with the new password.
                                App.Database.ClearLoginDetails();
                                Application.Current.MainPage = new NavigationPage(new LoginPage());
                            }
                            else
                            {
                                LoaderPopup.CloseAllPopup();
                                await DisplayAlert("", item.Value.Errors[0].Message, "OK");
                            }
                        }
                        else
                        {
                            LoaderPopup.CloseAllPopup();
                            await DisplayAlert("", "Something went wrong, Please try again later.", "OK");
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
                        await DisplayAlert("", "Something went wrong, Please try again later.", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                LoaderPopup.CloseAllPopup();
                await Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }
        }
        
        /// <summary>
        /// Starts an address change: the brand data must have a non-empty phone number before its
        /// BrandingIdentifier is passed on; otherwise nothing happens and no message is shown.
        /// </summary>
        private async void GetCompanyIdentifier(PostAddressData _data)
        {
            if (!CommonLib.checkconnection())
            {
                await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                return;
            }
            var result = await httpClientBase.GetBrandData();

            if (!string.IsNullOrEmpty(result.PhoneNumber))
            {
                UpdateAddressDetails(result.BrandingIdentifier, _data);
            }
        }

        private async void UpdateAddressDetails(string companyIdentifier, PostAddressData data)
        {
            try
            {
                if (!CommonLib.checkconnection())
                {
                    await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                    return;
                }
                await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                // The company identifier goes in the query string, and the address data goes in
                // the request body.
                var result = await httpClientBase.UpdateAddress(ApiUrl.BaseUrl + $"api/changerequests/address?companyIdentifier={companyIdentifier}", data);

                foreach (KeyValuePair<HttpResponseMessage, AddressDetails> item in result)
                {
                    if (item.Key.StatusCode == HttpStatusCode.OK)
                    {

                        if (item.Value != null)
                        {
                            if (item.Value.errors.Count == 0)
                            {
                                LoaderPopup.CloseAllPopup();
                                // An empty email field is sent as empty, e.g.
                                // "id=42&emailAddress=&phoneNumber=5551234"; values are URL-encoded.
                                var email = !string.IsNullOrEmpty(txtEmail.Text) ? txtEmail.Text : "";
                                var _postData = "id=" + loginDetails.account_id + "&emailAddress=" + Uri.EscapeDataString(email) + "&phoneNumber=" + Uri.EscapeDataString(txtPhone.Text);
                                // The contact change request is sent only after the address
                                // request succeeds, and it is started without being awaited.
                                UpdateClientDetails(companyIdentifier, _postData);
                            }
                            else
                            {
                                LoaderPopup.CloseAllPopup();
                                await DisplayAlert("", item.Value.errors[0].Message, "OK");
                            }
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
                    }
                }
            }
            catch (Exception ex)
            {
                LoaderPopup.CloseAllPopup();
                await Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }
        }

        /// <summary>
        /// Last step of the address change: it posts the email and phone number, then refreshes the
        /// page data.
        /// </summary>
        private async void UpdateClientDetails(string companyIdentifier, string postData)
        {
            try
            {
                if (!CommonLib.checkconnection())
                {
                    await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                    return;
                }
                await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                var result = await httpClientBase.UpdateClientDetails(ApiUrl.BaseUrl + $"api/changerequests/client?companyIdentifier={companyIdentifier}",
                    postData);

                foreach (KeyValuePair<HttpResponseMessage, ClientDetails> item in result)
                {
                    if (item.Key.StatusCode == HttpStatusCode.OK)
                    {
                        // Success here depends only on a non-null body, with no errors list
                        // checked; an OK status with a null body is reported as an invalid email.
                        if (item.Value != null)
                        {
                            LoaderPopup.CloseAllPopup();
                            await DisplayAlert("", CommonLib.updateAddressSuccessMsg, "OK");
                            // A new loader covers the refresh; GetAddresses closes it when the
                            // address arrives, and both reload calls run without being awaited.
                            await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());
                            GetClientDetails();
                            GetAddresses();
                        }
                        else
                        {
                            LoaderPopup.CloseAllPopup();
                            await DisplayAlert("", "Invalid Email Address", "OK");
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
