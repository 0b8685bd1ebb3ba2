/*
 * Loads and shows the client's account summary and transaction counts, and offers logout. When
 * online, the constructor starts a chain of calls that runs in order: GetClientDetailsAsync, then
 * GetPendingDraftsAsync, then GetClientIdAsync and GetCompanyDetailsAsync, then either
 * GetRecentlyCompletedTransactionsAsync or GetAuthorizationAsync. Only those last two hide the
 * spinner and reveal the three frames; a failure anywhere in the chain hides the spinner too. The
 * steps share loginDetails.account_id, the static companyID, getPolicyData and the text of
 * recentlyTransactionLbl, which is both shown to the user and used to pick the final step. Each
 * step checks connectivity first and shows the offline view instead of making a request.
 */
using SydeVex.DependencyInterface;
using SydeVex.Models;
using SydeVex.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydeVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage
    {
        /// <summary>
        /// Shared HTTP helper used by every request on this page.
        /// </summary>
        private readonly HttpClientBase httpClientBase;
        /// <summary>
        /// Stored login record read once at construction; its account_id forms the client URL used
        /// by both client requests.
        /// </summary>
        readonly SaveLoginResponse loginDetails;
        /// <summary>
        /// Static, so the value from the latest load is shared by every instance and is readable
        /// outside this page.
        /// </summary>
        public static string companyID = string.Empty;
        /// <summary>
        /// Search-type strings passed through to GetCompletedTransactions to choose which
        /// transaction set the server returns.
        /// </summary>
        private const string COMPLETED = "Completed";
        private const string SCHEDULED = "Scheduled";
        /// <summary>
        /// Policy entry that matched the client's policy group. It stays unchanged if no entry
        /// matches, and if it is null, ShowAuthorization returns false for every transaction, so
        /// the authorization count is 0.
        /// </summary>
        public PolicyData getPolicyData;


        /// <summary>
        /// Recreated on each successful client load and always holds a single row.
        /// </summary>
        ObservableCollection<AccountSummary> resultAccountSummary;

        public OverviewPage()
        {
            // Must run before any named XAML element such as appVersionText is touched.
            InitializeComponent();
            httpClientBase = new HttpClientBase();
            NavigationPage.SetHasNavigationBar(this, false);
            loginDetails = App.Database.GetLoginUser();
            this.BackgroundColor = (Color)Application.Current.Resources["PrimaryGrayBackgroundColor"];

            var appVersion = DependencyService.Get<IDeviceVersion>().GetVersion();
			var appBuildVersion = DependencyService.Get<IDeviceVersion>().GetBuild();
            // ".0" is inserted before the build value, so version "2.1" with build 3 gives
            // "2.1.03".
            var appFullVersion = appVersion + ".0" + appBuildVersion.ToString();
			appVersionText.Text = "App Version: " + appFullVersion;

            // When offline, no request is made and the three frames stay hidden.
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
            }
            else
            {
                // Not awaited: the constructor returns at once, and the spinner stays up until the
                // last step of the chain hides it.
                GetClientDetailsAsync();
                loadDataContentView.IsVisible = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // SchedulesGroup.IsSuccess is a static flag. Resetting it after a reload stops later
            // appearances from reloading again until the flag is set once more.
            if (SchedulesGroup.IsSuccess)
            {
                GetClientDetailsAsync();
                SchedulesGroup.IsSuccess = false;
            }
        }


        public async void Logout_Tapped(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("", "Are you sure you want to logout?", "Yes", "No");
            if (answer)
            {
                // Both stored records are cleared before the main page is replaced, so the new
                // login page starts with no saved session.
                App.Database.ClearLoginDetails();
                App.Database.ClearSecurityQuestionDetails();
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
        }

        /// <summary>
        /// Fills the account summary from the first returned client record, then always moves on to
        /// the pending counts, even when the list is null or empty.
        /// </summary>
        private async void GetClientDetailsAsync()
        {
            try
            {
                if (!CommonLib.checkconnection())
                {
                    NoInternetContentView.IsVisible = true;
                }
                else
                {
                    List<ClientDetails> clientDetailsResult = await httpClientBase.GetClientDetails(ApiUrl.BaseUrl + "api/clients/" + loginDetails.account_id);
                    if(clientDetailsResult != null)
                    { 
                        var clientDetails = clientDetailsResult.FirstOrDefault();
                    
                        if (clientDetails != null)
                        {
                            resultAccountSummary = new ObservableCollection<AccountSummary>();
                            companyID = clientDetails.CompanyId;
                            // Compared case-insensitively against "Y"; any other value, including
                            // an empty one, shows "Closed".
                            string statusText = clientDetails.Active.ToUpper() == "Y" ? "Active" : "Closed";
                            // For a numeric balance of 1234.5, "{0:n}" gives "1,234.50" under an
                            // en-US culture, shown as "$1,234.50".
                            string balanceText = string.Format("{0:n}", clientDetails.Balance);
                            resultAccountSummary.Add(new AccountSummary
                            {
                                AccountNumber = clientDetails.Id,
                                Balance = "$" + balanceText,
                                Status = statusText
                            });
                            AccountSummaryList.ItemsSource = resultAccountSummary;
                            // Fixes the list height at 40 per row, which is 40 for the single row.
                            AccountSummaryList.HeightRequest = resultAccountSummary.Count * 40;
                        }
                        else
                        {
                            await DisplayAlert("", "Error retrieving client data", "OK");
                        }
                    }
                    await GetPendingDraftsAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the requests or the UI updates of the whole chain is shown
                // as its full text in an alert on the main page, and the spinner is hidden.
                loadDataContentView.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }
        }


        /// <summary>
        /// Requests the same client URL as GetClientDetailsAsync but reads it as company details,
        /// to get the company and policy-group IDs. It is awaited so the label and getPolicyData
        /// are set before the final branch.
        /// </summary>
        private async Task GetClientIdAsync()
        {
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
            }
            else
            {
                string url = ApiUrl.BaseUrl + "api/clients/" + loginDetails.account_id;
                CompanyDetails result = await httpClientBase.GetCompanyDetails(url);
                if (result != null)
                {
                    await GetCompanyDetailsAsync(result.companyId, result.policyGroupId);
                }
            }
        }

        /// <summary>
        /// Finds the company policy entry whose policyGroupId matches. Only when both autoAuthFees
        /// and autoAuthPayments are "y" (any case) is the label "Recently Completed Transactions".
        /// Mixed values, two "n" values or unexpected values all give "Authorization Required".
        /// </summary>
        private async Task GetCompanyDetailsAsync(string companyId, string policyId)
        {
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
            }
            else
            {
                CompanyAuthDetails result = await httpClientBase.GetAuthCompanyDetails(ApiUrl.BaseUrl + "api/Companies/" + companyId);
                if (result != null)
                {
                    foreach (var item in result.companyPolicyData)
                    {
                        if (item.policyGroupId == policyId)
                        {
                            if (item.autoAuthFees.ToLower() == "n" && item.autoAuthPayments.ToLower() == "n")
                            {
                                recentlyTransactionLbl.Text = "Authorization Required";
                            }
                            else if (item.autoAuthFees.ToLower() == "y" && item.autoAuthPayments.ToLower() == "y")
                            {
                                recentlyTransactionLbl.Text = "Recently Completed Transactions";
                            }
                            else
                            {
                                recentlyTransactionLbl.Text = "Authorization Required";
                            }

                            // If several entries match, the last one wins. If none match, the
                            // label and getPolicyData keep their earlier values.
                            getPolicyData = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thin wrapper: it adds nothing to the result, and any exception from the request reaches
        /// the caller unchanged, up to GetClientDetailsAsync, which awaits the chain.
        /// </summary>
        private async Task<List<CompletedTransactionsDetails>> GetClientTransactionsAsync(string searchType, string startDate, string endDate)
        {
            try
            {
                return await httpClientBase.GetCompletedTransactions(searchType, startDate, endDate);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Counts scheduled transactions from today onward (no end date) that are unauthorized and
        /// need manual approval under the policy. It sets the third counter, shows the frames and
        /// hides the spinner.
        /// </summary>
        private async Task GetAuthorizationAsync(PolicyData policyData)
        {
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
            }
            else
            {
                int recentlyCompletedCount = 0;
                string startDate = DateTime.Now.ToString("yyyy-MM-dd");

                List<CompletedTransactionsDetails> clientTransactionsDetailsList = await GetClientTransactionsAsync(SCHEDULED, startDate, "");

                // Errors are read only from the first element. When it has errors, the count stays
                // 0 and no alert is shown, unlike the other two loaders.
                if (clientTransactionsDetailsList.Count > 0)
                {
                    if (clientTransactionsDetailsList[0].errors.Count == 0)
                    {
                        foreach (CompletedTransactionsDetails clientTransaction in clientTransactionsDetailsList)
                        {
                            // Type 83 transactions are never counted.
                            if (clientTransaction.type == 83)
                            {
                                continue;
                            }
                            else
                            {
                                if (ShowAuthorization(policyData, clientTransaction) && clientTransaction.authorized.ToUpper() == "N")
                                {
                                    recentlyCompletedCount += 1;
                                }
                            }
                        }
                    }
                }
                recentlyCompleted.Text = recentlyCompletedCount.ToString();
                upperText.Text = "Account Summary";
                firstFrame.IsVisible = true;
                secondFrame.IsVisible = true;
                thirdFrame.IsVisible = true;
                loadDataContentView.IsVisible = false;
            }
        }

        /// <summary>
        /// Returns true only when the transaction is a Payment or Withdrawal and the policy's
        /// autoAuthPayments is "N", or when it is a Fee and autoAuthFees is "N", and in either
        /// case authorized is "N" or "Y". Every other combination returns false, including a null
        /// argument. All comparisons ignore case. For example, a Withdrawal with authorized "n" under
        /// autoAuthPayments "Y" returns false.
        /// </summary>
        public static bool ShowAuthorization(PolicyData companyPolicy, CompletedTransactionsDetails clientTransaction)
        {
                if (companyPolicy != null && clientTransaction != null)
                {
                    if (clientTransaction.authorized.ToUpper() == "N" &&
                    (clientTransaction.type == (int)TransactionType.Payment || clientTransaction.type == (int)TransactionType.Withdrawal) &&
                    companyPolicy.autoAuthPayments.ToUpper() == "Y")
                    {
                        return false;
                    }
                    else if (clientTransaction.authorized.ToUpper() == "N" &&
                        (clientTransaction.type == (int)TransactionType.Payment || clientTransaction.type == (int)TransactionType.Withdrawal) &&
                        companyPolicy.autoAuthPayments.ToUpper() == "N")
                    {
                        return true;
                    }
                    else if (clientTransaction.authorized.ToUpper() == "N" &&
                        (clientTransaction.type == (int)TransactionType.Fee) &&
                        companyPolicy.autoAuthFees.ToUpper() == "Y")
                    {
                        return false;
                    }
                    else if (clientTransaction.authorized.ToUpper() == "N" &&
                         (clientTransaction.type == (int)TransactionType.Fee) && companyPolicy.autoAuthFees.ToUpper() == "N")
                    {
                        return true;
                    }
                    else if (clientTransaction.authorized.ToUpper() == "Y" &&
                     (clientTransaction.type == (int)TransactionType.Payment || clientTransaction.type == (int)TransactionType.Withdrawal) &&
                     companyPolicy.autoAuthPayments.ToUpper() == "N")
                    {
                        return true;
                    }
                    else if (clientTransaction.authorized.ToUpper() == "Y" &&
                        (clientTransaction.type == (int)TransactionType.Fee) && companyPolicy.autoAuthFees.ToUpper() == "N")
                    {
                        return true;
                    }
                }

                return false;
        }

        /// <summary>
        /// Counts every transaction except type 83 completed from seven days ago through today.
        /// Both dates are taken in UTC, whereas the other loaders use local time.
        /// </summary>
        private async Task GetRecentlyCompletedTransactionsAsync()
        {
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
            }
            else
            {
                int recentlyCompletedCount = 0;
                string startDate = DateTime.UtcNow.AddDays(-7).ToString("yyyy-MM-dd");
                string endDate = DateTime.UtcNow.ToString("yyyy-MM-dd");

                List<CompletedTransactionsDetails> clientTransactionsDetailsList = await GetClientTransactionsAsync(COMPLETED, startDate, endDate);

                if (clientTransactionsDetailsList.Count > 0)
                {
                    if (clientTransactionsDetailsList[0].errors.Count == 0)
                    {
                        foreach (CompletedTransactionsDetails clientTransaction in clientTransactionsDetailsList)
                        {
                            if (clientTransaction.type == 83)
                            {
                                continue;
                            }
                            else
                            {
                                    recentlyCompletedCount += 1;
                            }
                        }
                    }
                    else
                    {
                        // Only the first error's message is shown, and the count stays 0.
                        await DisplayAlert("", clientTransactionsDetailsList[0].errors[0].Message, "OK");
                    }
                }
                recentlyCompleted.Text = recentlyCompletedCount.ToString();
                upperText.Text = "Account Summary";
                firstFrame.IsVisible = true;
                secondFrame.IsVisible = true;
                thirdFrame.IsVisible = true;
                loadDataContentView.IsVisible = false;
            }
        }

        /// <summary>
        /// Counts scheduled transactions from today through seven days ahead, in local time, into
        /// upcoming deposits and payments. It then continues the chain.
        /// </summary>
        private async Task GetPendingDraftsAsync()
        {
            if (!CommonLib.checkconnection())
            {
                NoInternetContentView.IsVisible = true;
            }
            else
            {
				//Generating DateRange
				string startDate = DateTime.Now.ToString("yyyy-MM-dd");
				string endDate = DateTime.Now.AddDays(7).ToString("yyyy-MM-dd");

				List<CompletedTransactionsDetails> clientTransactionsDetailsList = await GetClientTransactionsAsync(SCHEDULED, startDate, endDate);

                int totalDeposits = 0;
                int totalPayments = 0;

                if (clientTransactionsDetailsList.Count > 0)
                {
                    if (clientTransactionsDetailsList[0].errors.Count == 0)
                    {
                        totalPayments = 0;
                        foreach (CompletedTransactionsDetails clientTransaction in clientTransactionsDetailsList)
                        {
                            // Descriptions are matched case-insensitively. A transaction is
                            // counted as a deposit only if its description contains "draft" and it
                            // is of type Deposits.
                            if (clientTransaction.typeDescription.ToLower().Contains("draft"))
                            {
                                if (clientTransaction.type == (int)TransactionType.Deposits)
                                {
                                    totalDeposits += 1;
                                }
                            }

                            // A payment needs "payment" or "withdrawal" in the description and
                            // type Payment or Withdrawal. Because the type sets don't overlap, no
                            // transaction counts twice; a "Payment Draft" Payment counts only as a payment.
                            if (clientTransaction.typeDescription.ToLower().Contains("payment") || clientTransaction.typeDescription.ToLower().Contains("withdrawal"))
                            {
                                if (clientTransaction.type == (int)TransactionType.Payment || clientTransaction.type == (int)TransactionType.Withdrawal)
                                {
                                    totalPayments += 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        await DisplayAlert("", clientTransactionsDetailsList[0].errors[0].Message, "OK");
                    }
                }
                pendingDrafts.Text = totalDeposits.ToString();
                pendingPayments.Text = totalPayments.ToString();
                // Awaited so the policy lookup has set the label text before it is compared below.
                await GetClientIdAsync();

                // The label text chooses the last step. Any other text, including an empty label
                // when no policy matched, goes to the authorization count.
                if (recentlyTransactionLbl.Text == "Recently Completed Transactions")
                {
                    await GetRecentlyCompletedTransactionsAsync();
                }
                else
                {
                    await GetAuthorizationAsync(getPolicyData);
                }
            }
        }

        //Disable List item highlighting
        public void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Acts on the sender rather than on AccountSummaryList, so it works for any ListView
            // wired to this handler.
            var list = sender as ListView;
            list.SelectedItem = null;
        }
    }
}
