/*
 * Backs the scheduled-transactions screen. On construction it chains three server calls: the
 * client's company record, then that company's policy for the client's policy group, then the
 * scheduled transactions from today onward. Each transaction becomes a bindable row. Rows are held
 * twice: in Groups, which the view sees through List and which is re-sorted or filtered in place,
 * and in UnfilteredGroups, an unfiltered copy that type filters read from. The filter popup hands back its
 * choices through static fields on SchedulesFilterPage, which are read when the popup closes.
 * Checkbox taps collect rows in selectedItem, and the save command posts an authorization for each
 * of them before reloading the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using SydeVex.Repository;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using SydeVex.Views;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SydeVex.Resources;
using Xamarin.Forms.Internals;

namespace SydeVex.Models
{
    /// <summary>
    /// View model for the screen. It derives from ObservableCollection&lt;SchedulePage&gt;, but
    /// none of its code adds to itself; rows are exposed through List, and notifications go out
    /// through the class's own PropertyChanged event.
    /// </summary>
    public class SchedulesGroup : ObservableCollection<SchedulePage>, INotifyPropertyChanged
    {
        /// <summary>
        /// Policy entry whose policyGroupId matches the client's. It is set in GetCompanyDetails
        /// and read by showAuthorization for every row during loading.
        /// </summary>
        PolicyData getPolicyData;
        /// <summary>
        /// Static flags written by the commands below. IsNotSubmitted turns true on the first tick
        /// and false when the selection empties or saving starts. IsSuccess is set once a save
        /// round has finished.
        /// </summary>
        public static bool IsNotSubmitted;
        public static bool IsSuccess;

        ObservableCollection<GetScheduledTransactionsData> _list;
        bool _noDataVisible;
        string _headingText;
        bool _internetVisible;
        bool _saveBtnVisible;
        bool _saveBtnEnable;

        /// <summary>
        /// The collection the view binds to. After a load it is the same object as Groups, so
        /// changes made through either name reach the same rows.
        /// </summary>
        public ObservableCollection<GetScheduledTransactionsData> List
        {
            get => _list;
            set
            {
                _list = value;
                OnPropertyChanged(nameof(List));
            }
        }
        public bool NoDataVisible
        {
            get => _noDataVisible;
            set
            {
                _noDataVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("NoDataVisible"));
            }
        }
        public string HeadingText
        {
            get => _headingText;
            set
            {
                _headingText = value;
                PropertyChanged(this, new PropertyChangedEventArgs("HeadingText"));
            }
        }
        public bool InternetVisible
        {
            get => _internetVisible;
            set
            {
                _internetVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("InternetVisible"));
            }
        }
        /// <summary>
        /// SaveBtnVisible shows the save button when the policy needs manual authorization.
        /// SaveBtnEnable turns the button on only while ticked rows are pending.
        /// </summary>
        public bool SaveBtnVisible
        {
            get => _saveBtnVisible;
            set
            {
                _saveBtnVisible = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SaveBtnVisible"));
            }
        }
        public bool SaveBtnEnable
        {
            get => _saveBtnEnable;
            set
            {
                _saveBtnEnable = value;
                PropertyChanged(this, new PropertyChangedEventArgs("SaveBtnEnable"));
            }
        }

        /// <summary>
        /// Both login fields are read from the local database when the object is built.
        /// getLoginDetails feeds the token expiry check, and loginDetails supplies the account id
        /// for requests.
        /// </summary>
        SaveLoginResponse getLoginDetails = App.Database.GetLoginUser();
        readonly HttpClientBase httpClientBase = new HttpClientBase();
        /// <summary>
        /// Rows ticked for authorization. Check_Box_Image_Command adds and removes them by _Id, and
        /// Save_Btn_Clicked reads them.
        /// </summary>
        public List<GetScheduledTransactionsData> selectedItem = new List<GetScheduledTransactionsData>();

        /// <summary>
        /// Transactions from the last load, in date order; they are also handed to SchedulePage
        /// through its static field.
        /// </summary>
        List<ScheduledClientTransactionModel> scheduledClientTransactionModels = new List<ScheduledClientTransactionModel>();
        public static List<ScheduledClientTransactionModel> schdeuledClientTransactionModels = new List<ScheduledClientTransactionModel>();
        readonly SaveLoginResponse loginDetails = App.Database.GetLoginUser();

        /// <summary>
        /// Displayed rows. Sorting and filtering clear and refill this collection in place.
        /// </summary>
        ObservableCollection<GetScheduledTransactionsData> Groups = new ObservableCollection<GetScheduledTransactionsData>();
        /// <summary>
        /// Unfiltered twin of Groups, holding separate row objects. Type filters read from it, so
        /// earlier filters never shrink the source.
        /// </summary>
        ObservableCollection<GetScheduledTransactionsData> UnfilteredGroups = new ObservableCollection<GetScheduledTransactionsData>();

        /// <summary>
        /// Starts the load chain without awaiting it. The object is returned before any data
        /// arrives, and the list fills in later through change notifications.
        /// </summary>
        public SchedulesGroup()
        {
            _noDataVisible = false;
            _internetVisible = false;
            _saveBtnVisible = false;
            _saveBtnEnable = false;
            GetClientId();
        }

        /// <summary>
        /// First link of the chain: fetches the company record for the logged-in account and passes
        /// its company id and policy group id on. A null result ends the chain and leaves the list
        /// empty.
        /// </summary>
        private async void GetClientId()
        {
            if (!CommonLib.checkconnection())
            {
                _internetVisible = true;
            }
            var url = ApiUrl.BaseUrl + "api/clients/" + loginDetails.account_id;

            CompanyDetails result = await httpClientBase.GetCompanyDetails(url);

            if (result != null)
            {
                GetCompanyDetails(result.companyId, result.policyGroupId);
            }
        }

        /// <summary>
        /// Second link: fetches the company's policy list and picks the entry for the client's
        /// policy group. The load is awaited only after the loop, so getPolicyData is already set
        /// when rows decide whether to show a checkbox.
        /// </summary>
        private async void GetCompanyDetails(string companyId, string policyId)
        {
            if (!CommonLib.checkconnection())
            {
                _internetVisible = true;
            }

            var url = ApiUrl.BaseUrl + "api/Companies/" + companyId;
            CompanyAuthDetails result = await httpClientBase.GetAuthCompanyDetails(url);

            if (result != null)
            {
                foreach (var item in result.companyPolicyData)
                {
                    if (item.policyGroupId == policyId)
                    {
                        getPolicyData = item;
                        // The save button appears if either fees or payments are not
                        // auto-authorized; for example, autoAuthFees "N" with autoAuthPayments "Y"
                        // still shows it. If several entries match, the last one decides.
                        if (item.autoAuthFees.ToLower() == "n" || item.autoAuthPayments.ToLower() == "n")
                        {
                            SaveBtnVisible = true;
                        }
                        else
                            SaveBtnVisible = false;
                    }
                }
                await ExecuteLoadDataCommand();
            }
        }
        /// <summary>
        /// Third link, also used to refresh after a save and after the "all" filter. It rebuilds
        /// Groups and UnfilteredGroups from the server and points List at the new Groups. When offline it
        /// loads nothing.
        /// </summary>
        private async Task ExecuteLoadDataCommand()
        {
            if (!CommonLib.checkconnection())
            {
                InternetVisible = true;
            }
            else
            {
                // The token is valid while logged_in_time plus expires_in seconds still lies
                // ahead. A login at 10:00 with expires_in 3600 stays valid until 11:00; after that
                // the user goes through UnAuthorize instead of loading.
                var diffInSeconds = getLoginDetails.logged_in_time.AddSeconds(getLoginDetails.expires_in);
                if (diffInSeconds > DateTime.Now)
                {
                    // Requests scheduled entries starting today, formatted year-month-day, with an
                    // empty end date passed through as is.
                    string startDate = DateTime.Now.ToString("yyyy-MM-dd");
                    string endDate = "";
                    List<CompletedTransactionsDetails> completedTransactionsDetailsList = await httpClientBase.GetCompletedTransactions(CommonLib.Scheduled, startDate, endDate);

                    List<ScheduledClientTransactionModel> models = new List<ScheduledClientTransactionModel>();

                    string authImage = "";
                    bool authvisible = false;
                    bool authEnabled = false;
                    string authChecked = "";

                    // New collections are created rather than cleared, so List has to be
                    // reassigned below for the view to see them.
                    Groups = new ObservableCollection<GetScheduledTransactionsData>();
                    UnfilteredGroups = new ObservableCollection<GetScheduledTransactionsData>();

                    completedTransactionsDetailsList.ForEach(x =>
                    {
                        // Entries with type 83 are left off the screen.
                        if (x.type != 83)
                        {
                            models.Add(new ScheduledClientTransactionModel(x));
                        }
                    });

                    scheduledClientTransactionModels.Clear();

                    // Ordered by TransactionDateTotalMs ascending, so both row collections start
                    // in date order, earliest first.
                    scheduledClientTransactionModels = models.OrderBy(model => model.TransactionDateTotalMs).ToList();
                    SchedulePage.scheduledClientTransactionModels = scheduledClientTransactionModels;

                    if (scheduledClientTransactionModels.Count > 0)
                    {
                        scheduledClientTransactionModels.ForEach(x =>
                        {
                            // Checkbox state per row. An unauthorized row that needs authorization
                            // gets an empty, tappable box. An already authorized one gets a
                            // filled, disabled box. A row that showAuthorization rejects gets no
                            // box.
                            if (showAuthorization(getPolicyData, x.Dto) == true && x.Authorized.ToUpper() == "N")
                            {
                                authImage = "check_box_empty.png";
                                authvisible = true;
                                authChecked = "check_box_filled.png";
                                authEnabled = true;
                            }
                            else if (showAuthorization(getPolicyData, x.Dto) == true && x.Authorized.ToUpper() == "Y")
                            {
                                authImage = "check_box_filled.png";
                                authvisible = true;
                                authChecked = "check_box_filled.png";
                                authEnabled = false;
                            }
                            else
                            {
                                authImage = "";
                                authvisible = false;
                                authChecked = "";
                                authEnabled = false;
                            }

                            // Groups and UnfilteredGroups each get their own row object built from the same
                            // model, so expanding or ticking a row in Groups leaves its twin
                            // unchanged. TransactionModel keeps the model for the save request.
                            Groups.Add(new GetScheduledTransactionsData
                            {
                                Amount = x.Amount,
                                AsciiType = x.AsciiType,
                                AuthEnabled = authEnabled,
                                AuthVisible = authvisible,
                                AuthRequired = authImage,
                                _authRequired = authImage,
                                _authVisible = authvisible,
                                _authEnabled = authEnabled,
                                _type = x.Type,
                                Date = x.TransactionDate,
                                Expanded = false,
                                IsViewVisible = false,
                                AuthChecked = authChecked,
                                PayeeName = x.PayeeName,
                                StateIcon = "downarrow.png",
                                ModifiedBy = x.ModifiedBy,
                                Status = x.Status,
                                Type = x.TypeDesc,
                                TransactionDateTotalMs = x.TransactionDateTotalMs,
                                _Id = x.Id,
                                DraftType = x.TypeDesc,
                                Memo = x.Memo,
                                _Amount = x.SortableAmount,
                                TransactionModel = x,
                            });
                            UnfilteredGroups.Add(new GetScheduledTransactionsData
                            {
                                Amount = x.Amount,
                                AsciiType = x.AsciiType,
                                AuthEnabled = authEnabled,
                                AuthVisible = authvisible,
                                AuthRequired = authImage,
                                _authRequired = authImage,
                                _authVisible = authvisible,
                                _authEnabled = authEnabled,
                                _type = x.Type,
                                Date = x.TransactionDate,
                                Expanded = false,
                                IsViewVisible = false,
                                AuthChecked = authChecked,
                                PayeeName = x.PayeeName,
                                StateIcon = "downarrow.png",
                                ModifiedBy = x.ModifiedBy,
                                Status = x.Status,
                                Type = x.TypeDesc,
                                TransactionDateTotalMs = x.TransactionDateTotalMs,
                                _Id = x.Id,
                                DraftType = x.TypeDesc,
                                Memo = x.Memo,
                                _Amount = x.SortableAmount,
                                TransactionModel = x
                            });
                        });

                        List = Groups;
                        NoDataVisible = false;

                        RaisePropertyChanged("List");

                        if (Groups.Count > 0)
                        {
                            // With 5 rows the heading reads "Displaying 1- 5 of 5 Scheduled
                            // Transactions"; both numbers are the full row count.
                            HeadingText = "Displaying 1- " + Groups.Count.ToString() + " of " + Groups.Count.ToString() + " Scheduled Transactions";
                        }
                        else
                        {
                            HeadingText = string.Empty;
                        }

                    }
                    else
                    {
                        // No scheduled entries: the empty-state message is shown until a load
                        // returns entries, and List and HeadingText keep whatever they held before.
                        NoDataVisible = true;
                        InternetVisible = false;
                    }
                }
                else
                {
                    CommonLib.UnAuthorize();
                }
            }
        }
        /// <summary>
        /// Each read builds a new Command that opens the filter popup and hooks its Disappearing
        /// event, where the chosen sort and filter are applied.
        /// </summary>
        public Command schedulesFilters_Tapped
        {
            get
            {
                return new Command((e) =>
                {
                    SchedulesFilterPage page = new SchedulesFilterPage();
                    page.Disappearing += Filter_Page_Disappearing;
                    Application.Current.MainPage.Navigation.PushPopupAsync(page);

                });
            }
        }

        /// <summary>
        /// Runs when the filter popup closes. A sort choice is applied first by reordering Groups;
        /// a filter choice is applied after it.
        /// </summary>
        private async void Filter_Page_Disappearing(object sender, EventArgs e)
        {
            //calling sort method
            if (Groups != null)
            {
                if (!string.IsNullOrEmpty(SchedulesFilterPage.getSortOption))
                {
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                    List<GetScheduledTransactionsData> getSortedList = new List<GetScheduledTransactionsData>();
                    // The option is lowercased, so "Payee Name" matches. Dates sort earliest
                    // first. Amount uses the numeric _Amount, largest first. Payee name and status
                    // sort as text, descending.
                    string selectedOption = SchedulesFilterPage.getSortOption.ToLower();
                    if (selectedOption == "date")
                        getSortedList = Groups.OrderBy(X => X.TransactionDateTotalMs).ToList();

                    if (selectedOption == "amount")
                        getSortedList = Groups.OrderByDescending(X => X._Amount).ToList();

                    if (selectedOption == "payee name")
                        getSortedList = Groups.OrderByDescending(X => X.PayeeName).ToList();

                    if (selectedOption == "status")
                        getSortedList = Groups.OrderByDescending(X => X.Status).ToList();

                    // Groups is cleared and refilled rather than replaced, so List, which is the
                    // same object, keeps its bindings.
                    Groups.Clear();
                    foreach (var item in getSortedList)
                    {
                        Groups.Add(item);
                    }

                    if (Groups.Count > 0)
                    {
                        HeadingText = "Displaying 1- " + Groups.Count.ToString() + " of " + Groups.Count.ToString() + " Scheduled Transactions";
                    }
                    else
                    {
                        HeadingText = string.Empty;
                    }
                    List = Groups;
                    LoaderPopup.CloseAllPopup();
                }

                if (!string.IsNullOrEmpty(SchedulesFilterPage.getFilterOption))
                {
                    string selectedOption = SchedulesFilterPage.getFilterOption;

                    // Any choice other than "all", in any casing, is treated as a transaction-type
                    // filter.
                    if (selectedOption.ToLower() != "all")
                    {
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                        List<GetScheduledTransactionsData> getFilteredList = new List<GetScheduledTransactionsData>();

                        TransactionType getEnum;
                        // The text is parsed case-sensitively into TransactionType and mapped to a
                        // one-letter code. Any enum value the chain does not name ends at 'W'.
                        Enum.TryParse(selectedOption, out getEnum);
                        char getValue = getEnum == TransactionType.Deposits ? 'D' : getEnum == TransactionType.Fee ? 'F' : getEnum == TransactionType.Payment ? 'P'
                            : getEnum == TransactionType.Advance ? 'B' : getEnum == TransactionType.Manual ? 'M' : getEnum == TransactionType.Repayment ? 'C' : getEnum == TransactionType.Reversal ? 'R' : 'W';
                        // The char widens to its character code to match AsciiType. For example,
                        // "Fee" gives 'F', code 70, so only rows with AsciiType 70 stay.
                        int ValuetoMatch = getValue;
                        // Filtering reads UnfilteredGroups, so picking a second type after a first still
                        // finds every row. The result follows UnfilteredGroups' date order.
                        getFilteredList = UnfilteredGroups.Where(X => X.AsciiType == ValuetoMatch).ToList();

                        Groups.Clear();
                        foreach (var item in getFilteredList)
                        {
                            // The rows are UnfilteredGroups' twins, so a tappable box shows the tick that
                            // selectedItem holds for the row.
                            if (item.AuthEnabled)
                                item.AuthRequired = selectedItem.Any(h => h._Id == item._Id) ? "check_box_filled.png" : "check_box_empty.png";
                            Groups.Add(item);
                        }

                        if (Groups.Count > 0)
                        {
                            HeadingText = "Displaying 1- " + Groups.Count.ToString() + " of " + Groups.Count.ToString() + " Scheduled Transactions";
                        }
                        else
                        {
                            HeadingText = string.Empty;
                        }
                        List = Groups;

                        LoaderPopup.CloseAllPopup();
                    }
                    else
                    {
                        // "all" drops both copies and reloads from the server, which also restores
                        // date order.
                        UnfilteredGroups.Clear();
                        Groups.Clear();
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                        await ExecuteLoadDataCommand();
                        LoaderPopup.CloseAllPopup();
                    }
                }
            }
        }

        /// <summary>
        /// Toggles a row's authorization tick, with direction set by the image currently shown. An
        /// empty box adds the row to selectedItem and enables saving. Otherwise the row is removed
        /// by _Id, and saving is disabled once no rows remain.
        /// </summary>
        public ICommand Check_Box_Image_Command
        {
            get => new Command((getData) =>
            {
                var getCurrentData = getData as GetScheduledTransactionsData;
                if (getCurrentData != null)
                {
                    // ind indexes Groups and is then used on List; after a load both names refer
                    // to the same collection.
                    var ind = Groups.ToList().FindIndex(a => a._Id == getCurrentData._Id);
                    if (getCurrentData.AuthRequired == "check_box_empty.png")
                    {
                        selectedItem.Add(getCurrentData);
                        SaveBtnEnable = true;
                        IsNotSubmitted = true;
                    }
                    else
                    {
                        selectedItem.RemoveAll(h => h._Id == getCurrentData._Id);
                        if (selectedItem.Count == 0)
                        {
                            SaveBtnEnable = false;
                            IsNotSubmitted = false;
                        }
                    }

                    // The image flips only after the selection has been updated, so the check
                    // above sees the state from before the tap.
                    if (List[ind].AuthRequired == "check_box_empty.png")
                        List[ind].AuthRequired = "check_box_filled.png";
                    else
                        List[ind].AuthRequired = "check_box_empty.png";
                }

                RaisePropertyChanged("List");

            });
        }

        /// <summary>
        /// Accordion behaviour: every other row is collapsed, and the tapped row toggles between
        /// open (upcarrot.png) and closed (downarrow.png).
        /// </summary>
        public ICommand Drop_Image_Command
        {
            get => new Command((getData) =>
            {
                var getCurrentData = getData as GetScheduledTransactionsData;
                if (getCurrentData != null)
                {
                    var ind = Groups.ToList().FindIndex(a => a._Id == getCurrentData._Id);
                    for (int i = 0; i < Groups.Count; i++)
                    {
                        if (i != ind)
                        {
                            Groups[i].IsViewVisible = false;
                            Groups[i].Expanded = false;
                            Groups[i].StateIcon = "downarrow.png";
                            List = Groups;
                            RaisePropertyChanged("List");
                        }

                    }

                    // IsViewVisible picks the direction. Expanded is set alongside it so the
                    // Margin and icon bindings refresh.
                    if (!List[ind].IsViewVisible)
                    {
                        List[ind].IsViewVisible = true;
                        List[ind].Expanded = true;
                        List[ind].StateIcon = "upcarrot.png";
                    }
                    else
                    {
                        List[ind].IsViewVisible = false;
                        List[ind].Expanded = false;
                        List[ind].StateIcon = "downarrow.png";
                    }
                }

                RaisePropertyChanged("List");

            });
        }

        /// <summary>
        /// Submits every ticked row as authorized ("Y"), one request at a time, then confirms and
        /// reloads the list so rows come back in their new state.
        /// </summary>
        public Command Save_Btn_Clicked
        {
            get
            {
                return new Command(async (e) =>
                {
                    // Cleared before the requests start, so the pending flag is already off while
                    // they run.
                    IsNotSubmitted = false;
                    CompletedTransactionsDetails _objData = new CompletedTransactionsDetails();
                    for (int i = 0; i < selectedItem.Count; i++)
                    {
                        ScheduledClientTransactionModel selectedData = selectedItem[i].TransactionModel;
                        _objData.accountId = loginDetails.account_id;
                        _objData.typeDescription = selectedData.TypeDescription;
                        _objData.id = selectedData.Id;
                        _objData.type = selectedData.Type;
                        _objData.authorized = "Y";
                        _objData.modifiedBy = selectedData.ModifiedBy;

                        // Each call is awaited, so requests go out in the order the rows were
                        // ticked.
                        await SaveAuthorization(_objData);
                    }

                    // The last saved row may be hidden by a type filter.
                    var getSelectedData = Groups.Where(a => a._Id == _objData.id).SingleOrDefault();
                    if (getSelectedData != null)
                        getSelectedData.Expanded = !getSelectedData.Expanded;
                    await Application.Current.MainPage.DisplayAlert("", "Authorization(s) request submitted successfully.", "Ok");
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());
                    IsSuccess = true;
                    SaveBtnEnable = false;
                    // The submitted rows are not sent again by a later save.
                    selectedItem.Clear();
                    // The reload replaces Groups and UnfilteredGroups with fresh row objects built from
                    // server data.
                    await ExecuteLoadDataCommand();
                    LoaderPopup.CloseAllPopup();
                });
            }
        }

        /// <summary>
        /// Sends one authorization update to the transaction's endpoint, showing a loader popup
        /// during the call. A response flagged hasErrors shows its first error message. A thrown
        /// exception closes the loader and shows the exception text.
        /// </summary>
        private async Task SaveAuthorization(CompletedTransactionsDetails completedTransactions)
        {
            try
            {
                if (!CommonLib.checkconnection())
                {
                    await Application.Current.MainPage.DisplayAlert("", CommonLib.noInternet, "OK");
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup());

                    var url = ApiUrl.BaseUrl + "api/ClientTransactions/" + completedTransactions.id;

                    var result = await httpClientBase.SaveAuthorization(url, completedTransactions);

                    if (result.hasErrors)
                    {
                        await Application.Current.MainPage.DisplayAlert("", result.errors[0].Message, "Ok");
                    }
                    else
                    {
                        LoaderPopup.CloseAllPopup();
                    }

                    LoaderPopup.CloseAllPopup();
                }
            }
            catch (Exception ex)
            {
                LoaderPopup.CloseAllPopup();
                await App.Current.MainPage.DisplayAlert("", ex.ToString(), "OK");
            }
        }

        /// <summary>
        /// Decides whether a row shows an authorization checkbox. It returns true only when
        /// authorized is "Y" or "N" (any case) and the policy flag for that kind is "N": types 'P'
        /// and 'W' follow autoAuthPayments, and 'F' follows autoAuthFees. Example: authorized "n",
        /// type 'F', autoAuthFees "N" gives true; the same row with autoAuthFees "Y" gives false.
        /// Every other type gives false.
        /// </summary>
        public static bool showAuthorization(PolicyData companyPolicy, CompletedTransactionsDetails clientTransaction)
        {
            if (clientTransaction.authorized.ToUpper() == "N" && (clientTransaction.type == 'P' || clientTransaction.type == 'W') && companyPolicy.autoAuthPayments.ToUpper() == "Y")
            {
                return false;
            }
            else if (clientTransaction.authorized.ToUpper() == "N" && (clientTransaction.type == 'P' || clientTransaction.type == 'W') && companyPolicy.autoAuthPayments.ToUpper() == "N")
            {
                return true;
            }
            else if (clientTransaction.authorized.ToUpper() == "N" && clientTransaction.type == 'F' && companyPolicy.autoAuthFees.ToUpper() == "Y")
            {
                return false;
            }
            else if (clientTransaction.authorized.ToUpper() == "N" && clientTransaction.type == 'F' && companyPolicy.autoAuthFees.ToUpper() == "N")
            {
                return true;
            }
            else if (clientTransaction.authorized.ToUpper() == "Y" && (clientTransaction.type == 'P' || clientTransaction.type == 'W') && companyPolicy.autoAuthPayments.ToUpper() == "N")
            {
                return true;
            }
            else if (clientTransaction.authorized.ToUpper() == "Y" && clientTransaction.type == 'F' && companyPolicy.autoAuthFees.ToUpper() == "N")
            {
                return true;
            }
            return false;
        }

        #region OnPropertyChanged() 
        /// <summary>
        /// Raises this class's own event. With no name passed, CallerMemberName fills in the
        /// calling member.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Because the class lists INotifyPropertyChanged again, the interface maps to this new
        /// event. Binding listeners therefore receive the notifications raised here rather than the
        /// collection's inherited ones.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        
        #endregion
    }

    /// <summary>
    /// One bound row. Only IsViewVisible, AuthRequired, StateIcon and Expanded raise notifications,
    /// so bindings do not see later changes to the other properties.
    /// </summary>
    public class GetScheduledTransactionsData : INotifyPropertyChanged
    {
        public string Date { get; set; }
        /// <summary>
        /// _Amount is the numeric value used for sorting, while Amount holds the display text.
        /// TransactionDateTotalMs orders rows by date.
        /// </summary>
        public double _Amount { get; set; }
        public double TransactionDateTotalMs { get; set; }

        #region isViewVisible
        bool _expanded;
        public bool _isViewVisible;
        #endregion
        public string Type { get; set; }
        /// <summary>
        /// _type holds the model's Type, and AsciiType holds the character code that the type
        /// filter compares against.
        /// </summary>
        public int _type { get; set; }
        public int AsciiType { get; set; }
        public string Amount { get; set; }
        public string PayeeName { get; set; }
        public string Status { get; set; }
        public string _Id { get; set; }
        public string DraftType { get; set; }
        public string NextOccurence { get; set; }
        public string Memo { get; set; }
        public string ModifiedBy { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The source model, kept so the save command can read Id, Type, TypeDescription and
        /// ModifiedBy.
        /// </summary>
        public ScheduledClientTransactionModel TransactionModel { get; set; }

        public bool IsViewVisible
        {
            get => _isViewVisible;
            set
            {
                _isViewVisible = value;
                OnPropertyChanged(nameof(IsViewVisible));
            }
        }

        #region Authorization
        public string AuthChecked { get; set; }
        public string _authRequired;
        public bool _authVisible;
        public bool _authEnabled;

        /// <summary>
        /// AuthVisible and AuthEnabled raise nothing themselves; Expanded raises AuthVisible when
        /// it changes.
        /// </summary>
        public bool AuthVisible
        {
            get => _authVisible;
            set => _authVisible = value;
        }

        public bool AuthEnabled
        {
            get => _authEnabled;
            set => _authEnabled = value;
        }

        /// <summary>
        /// Holds the checkbox image name: check_box_empty.png, check_box_filled.png, or empty when
        /// no box is shown. The checkbox command reads it to tell a tick from an untick.
        /// </summary>
        public string AuthRequired
        {
            get => _authRequired;
            set
            {
                _authRequired = value;
                OnPropertyChanged("AuthRequired");
            }
        }
        #endregion 

        #region Expander
        /// <summary>
        /// Only a real change raises notifications. It also refreshes StateIcon, Margin,
        /// AuthRequired and AuthVisible, whose bindings depend on the expanded state.
        /// </summary>
        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                if (_expanded != value)
                {
                    _expanded = value;
                    OnPropertyChanged(nameof(Expanded));
                    OnPropertyChanged("StateIcon");
                    OnPropertyChanged(nameof(Margin));
                    OnPropertyChanged(nameof(AuthRequired));
                    OnPropertyChanged(nameof(AuthVisible));

                }
            }
        }

        /// <summary>
        /// On iOS the margin is always 7 on left, right and bottom. Elsewhere an expanded row gets
        /// a bottom margin of -7, pulling the next element up by 7, and a collapsed row gets 7.
        /// </summary>
        public Thickness Margin
        {
            get
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    return  new Thickness(7.0, 0, 7.0, 7.0);
                }

                else
                {
                    return Expanded ? new Thickness(7.0, 0.0, 7.0, -7.0) : new Thickness(7.0, 0.0, 7.0, 7.0);
                }
            }

        }

        #region Up and Down Arrow
        public string _stateIcon;
        /// <summary>
        /// Arrow image name. The commands set downarrow.png for collapsed rows and upcarrot.png for
        /// expanded ones.
        /// </summary>
        public string StateIcon
        {
            get => _stateIcon;
            set
            {
                _stateIcon = value;
                OnPropertyChanged("StateIcon");
            }
        }

        #endregion 

        #endregion 

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

namespace SydeVex.Models
{
    /// <summary>
    /// Payload for one security question with its answer, plus the error and warning flags a
    /// response carries.
    /// </summary>
    public class SecurityQuestionAnswers
    {
        public string questionId { get; set; }
        public string question { get; set; }
        public List<Error> errors { get; set; }
        public string answer { get; set; }
        public bool hasErrors { get; set; }
        public bool hasWarnings { get; set; }
    }

    /// <summary>
    /// The same question fields without the error members, shaped for sending an answer.
    /// </summary>
    public class PostSecurityQuestionAnswers
    {
        public string questionId { get; set; }
        public string question { get; set; }
        public string answer { get; set; }
    }

    public class SecurityQuestionsDetails
    {
        public string Questions { get; set; }
        public string QuestionId { get; set; }
    }

    public class SecurityAnswerDetails
    {
        public string QuestionId { get; set; }
        public string Answer { get; set; }
    }

    /// <summary>
    /// Result of verifying an answer, with the same fields as SecurityQuestionAnswers.
    /// </summary>
    public class VerifySecurityAnswer
    {
        public string questionId { get; set; }
        public string question { get; set; }
        public string answer { get; set; }
        public List<Error> errors { get; set; }
        public bool hasErrors { get; set; }
        public bool hasWarnings { get; set; }
    }

    /// <summary>
    /// Local SQLite table row: ID is the auto-incremented primary key, and IsAnswered is a stored
    /// flag.
    /// </summary>
    public  class SecurityQuestionsSaved
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }
        public bool IsAnswered { get; set; }
    }
}
