/*
 * Loads the last 90 days of completed transactions when constructed and exposes them as bindable
 * rows with heading, subtotal and visibility flags. After connectivity and token-expiry checks,
 * records of type 83 are dropped, the rest are wrapped in CompletedClientTransactionModel, sorted
 * newest first and shared through static lists. They are then copied into two separate row sets:
 * Groups, which sort and filter rewrite in place and which List normally points to, and UnfilteredGroups,
 * the untouched source that type filters start from. The commands toggle the subtotal, open the
 * sort and filter popup and apply its choice when it closes, and expand one row at a time.
 */
using SydeVex.Repository;
using SydeVex.Views;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SydeVex.Models
{
    public class CompletedGroup : ObservableCollection<CompletedTransactions>, INotifyPropertyChanged
    {
        /// <summary>
        /// List is what the view binds to; it usually refers to Groups itself, but the subtotal
        /// toggle replaces it with a new collection.
        /// </summary>
        ObservableCollection<GetCompletedTransactionsData> _list;
        public ObservableCollection<GetCompletedTransactionsData> List
        {
            get => _list;
            set
            {
                _list = value;
                OnPropertyChanged(nameof(List));
            }
        }
        private bool _noDataVisible = false;
        public bool NoDataVisible { get => _noDataVisible; set { _noDataVisible = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(NoDataVisible))); } }

        private string _headingText;
        public string HeadingText { get => _headingText; set { _headingText = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(HeadingText))); } }

        private string _subTotalText;
        public string SubTotalText { get => _subTotalText; set { _subTotalText = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(SubTotalText))); } }

        private bool _internetVisible = false;
        public bool InternetVisible { get => _internetVisible; set { _internetVisible = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(InternetVisible))); } }

        private bool _subTotalVisible = false;
        public bool SubTotalVisible { get => _subTotalVisible; set { _subTotalVisible = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(SubTotalVisible))); } }

        /// <summary>
        /// The image name doubles as the toggle state: Check_Box_Tapped compares it to decide which
        /// way to switch.
        /// </summary>
        private string _checkBoxImage = "check_box_empty.png";
        public string CheckBoxImage { get => _checkBoxImage; set { _checkBoxImage = value; PropertyChanged(this, new PropertyChangedEventArgs(nameof(CheckBoxImage))); } }

        /// <summary>
        /// Read once when the object is built; the token expiry check in ExecuteLoadDataCommand
        /// uses this snapshot.
        /// </summary>
        private SaveLoginResponse getLoginDetails = App.Database.GetLoginUser();
        private readonly HttpClientBase httpClientBase = new HttpClientBase();

        /// <summary>
        /// Both are filled with separate row objects carrying identical values, so expanding a row
        /// or showing its balance in Groups leaves UnfilteredGroups unchanged.
        /// </summary>
        ObservableCollection<GetCompletedTransactionsData> Groups = new ObservableCollection<GetCompletedTransactionsData>();
        ObservableCollection<GetCompletedTransactionsData> UnfilteredGroups = new ObservableCollection<GetCompletedTransactionsData>();

        /// <summary>
        /// Static, so every instance shares it; each load replaces it and hands the same list to
        /// CompletedTransactions.
        /// </summary>
        public static List<CompletedClientTransactionModel> completedClientTransactionModels = new List<CompletedClientTransactionModel>();
        public CompletedGroup()
        {
                // Not awaited: the constructor returns once the first awaited call is pending, and
                // the rows and heading fill in later.
                ExecuteLoadDataCommand();
        }

        private async Task ExecuteLoadDataCommand()
        {
            if (!CommonLib.checkconnection())
            {
                InternetVisible = true;
                return;
            }

            DateTime logged_in_time = getLoginDetails.logged_in_time;
            // This is the token's expiry moment: login time plus expires_in seconds, so a login at
            // 10:00:00 with expires_in 3600 stays valid until 11:00:00; past that the user is sent
            // to UnAuthorize.
            DateTime diffInSeconds = logged_in_time.AddSeconds(getLoginDetails.expires_in);
            if (diffInSeconds > DateTime.Now) 
            {
                // Both ends come from the local clock, formatted yyyy-MM-dd, so the request covers
                // today and the 90 days before it.
                DateTime now = DateTime.Now.AddDays(-90);
                string startDate = now.ToString("yyyy-MM-dd");
                now = DateTime.Now;
                string endDate = now.ToString("yyyy-MM-dd");
                var result = await httpClientBase.GetCompletedTransactions(CommonLib.Completed, startDate, endDate);
                List<CompletedClientTransactionModel> models = new List<CompletedClientTransactionModel>();
                result.ForEach(x => {
                    // Type 83 records are dropped here, so they never reach the rows, the static
                    // list or the subtotal.
                    if (x.type != 83)
                    {
                        models.Add(new CompletedClientTransactionModel(x));
                    }
                });
                // Clear empties the previous list object, which CompletedTransactions still refers
                // to until the assignment below replaces it.
                completedClientTransactionModels.Clear();
                // Descending by timestamp puts the newest first; records whose date fails to parse
                // get 0 and end up last.
                completedClientTransactionModels = models.OrderByDescending(model => model.TransactionDateTotalMs).ToList();
                CompletedTransactions.completedClientTransactionModels = completedClientTransactionModels;
                if (completedClientTransactionModels.Count > 0)
                {
                    completedClientTransactionModels.ForEach(clientTransactionModel =>
                    {
                        Groups.Add(new GetCompletedTransactionsData
                        {
                            PayeeName = clientTransactionModel.PayeeName,
                            AsciiType = clientTransactionModel.AsciiType,
                            Date = clientTransactionModel.TransactionDate,
                            TransactionDateTotalMs = clientTransactionModel.TransactionDateTotalMs,
                            StatusImage = clientTransactionModel.StatusImage,
                            Type = clientTransactionModel.Type,
                            Amount = clientTransactionModel.Amount,
                            Status = clientTransactionModel.ConvertedStatus,
                            Balance = clientTransactionModel.Balance,
                            BalanceVisible = false,
                            AmountColor = clientTransactionModel.AmountColor,
                            DraftType = clientTransactionModel.TypeDesc,
                            Memo = clientTransactionModel.Memo,
                            IsViewVisible = false,
                            StateIcon = "downarrow.png",
                            Id = clientTransactionModel.Id,
                            _Amount = clientTransactionModel.SortableAmount
                        });
                        UnfilteredGroups.Add(new GetCompletedTransactionsData
                        {
                            PayeeName = clientTransactionModel.PayeeName,
                            AsciiType = clientTransactionModel.AsciiType,
                            Date = clientTransactionModel.TransactionDate,
                            TransactionDateTotalMs = clientTransactionModel.TransactionDateTotalMs,
                            StatusImage = clientTransactionModel.StatusImage,
                            Type = clientTransactionModel.Type,
                            Amount = clientTransactionModel.Amount,
                            Status = clientTransactionModel.ConvertedStatus,
                            Balance = clientTransactionModel.Balance,
                            BalanceVisible = false,
                            AmountColor = clientTransactionModel.AmountColor,
                            DraftType = clientTransactionModel.TypeDesc,
                            Memo = clientTransactionModel.Memo,
                            IsViewVisible = false,
                            StateIcon = "downarrow.png",
                            Id = clientTransactionModel.Id,
                            _Amount = clientTransactionModel.SortableAmount
                        });
                    });
                    // List and Groups are now the same object, so later in-place changes to Groups
                    // show through without reassigning List.
                    List = Groups;
                    RaisePropertyChanged(nameof(List));
                    if (Groups.Count > 0)
                    {
                        // With 25 rows this reads Displaying 1- 25 of 25 Completed Transactions;
                        // the first number is always 1 because no paging is done.
                        HeadingText = "Displaying 1- " + Groups.Count.ToString() + " of " + Groups.Count.ToString() + " Completed Transactions";
                    }
                    else
                    {
                        HeadingText = string.Empty;
                    }
                }
                else
                {
                    NoDataVisible = true;
                    InternetVisible = false;
                }
            }
            else
            {
                CommonLib.UnAuthorize();
            }
        }

        /// <summary>
        /// Negates Fee and Payment amounts by prefixing a minus to the text and parsing it back,
        /// then sums: rows of 100 and 40, the second a Fee, give Subtotal: $60. The sum is
        /// printed without fixed decimals, and closing all popups also removes the loader the
        /// caller pushed.
        /// </summary>
        public async Task CalculateTotal(ObservableCollection<GetCompletedTransactionsData> _list)
        {
            double subTotal = 0;
            foreach (var item in _list)
            {
                var amount = (item.AsciiType == (int)TransactionType.Fee || item.AsciiType == (int)TransactionType.Payment) ? "-" + item._Amount.ToString() : item._Amount.ToString();
                subTotal += Convert.ToDouble(amount);
            }
            SubTotalText = $"Subtotal: ${subTotal}";
            LoaderPopup.CloseAllPopup();
        }

        /// <summary>
        /// A new Command is built on each read of the property. Checking drops rows whose converted
        /// status reads Pending, which only the P code produces, and shows balances and the
        /// subtotal; unchecking restores all rows and hides them. The rows are the same objects as
        /// in Groups, so their BalanceVisible flags change in place even though List becomes a new
        /// collection. Example: 10 rows with 2 pending show 8 rows and their subtotal when checked.
        /// </summary>
        public Command Check_Box_Tapped => new Command(async(e) =>
        {
            await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup(), true);
            ObservableCollection<GetCompletedTransactionsData> _list;
            if (CheckBoxImage == "check_box_empty.png")
            {
                var getData = Groups.Where(a => a.Status.ToLower() == "pending").ToList();
                if (getData.Count > 0) { 
                    // Except compares row references, so exactly the pending row objects are
                    // removed.
                    var result = Groups.Except(getData).ToList();
                    _list = new ObservableCollection<GetCompletedTransactionsData>(result);
                } else {
                    _list = new ObservableCollection<GetCompletedTransactionsData>(Groups);
                }
                
            } else {
                _list = new ObservableCollection<GetCompletedTransactionsData>(Groups);
            }
                
            if (CheckBoxImage == "check_box_empty.png")
            {
                CheckBoxImage = "check_box_filled.png";
                if (_list != null)
                {
                    for (int i = 0; i < _list.Count; i++)
                    {
                        _list[i].BalanceVisible = true;
                    }
                    SubTotalVisible = true;
                }
            }
            else
            {
                CheckBoxImage = "check_box_empty.png";
                if (_list != null)
                {
                    for (int i = 0; i < _list.Count; i++)
                    {
                        _list[i].BalanceVisible = false;
                    }
                }
                SubTotalVisible = false;
            }
            List = _list;
           
            await CalculateTotal(_list);
            HeadingText = "Displaying 1- " + _list.Count + " of " + _list.Count + " Completed Transactions";
            RaisePropertyChanged(nameof(List));
        });

        public Command schedulesFilters_Tapped => new Command((e) =>
        {
            // The popup reports its choice through static fields on CompletedFilterPage, which are
            // read when it disappears.
            CompletedFilterPage page = new CompletedFilterPage();
            page.Disappearing += Filter_Page_Disappearing;
            Application.Current.MainPage.Navigation.PushPopupAsync(page, true);
        });

        /// <summary>
        /// Applies the sort choice first and then the filter choice; both can act in one close. A
        /// filter rebuilds Groups from UnfilteredGroups, so it discards any sort just applied and restores
        /// the original newest-first order.
        /// </summary>
        private async void Filter_Page_Disappearing(object sender, EventArgs e)
        {
            if (Groups != null)
            {
                if (!string.IsNullOrEmpty(CompletedFilterPage.getSortOption))
                {
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup(), true);
                    var getSortedList = new List<GetCompletedTransactionsData>();
                    var selectedOption = CompletedFilterPage.getSortOption.ToLower();
                    // Every sort is descending; option text that matches none of the four leaves
                    // the sorted list empty, so Groups is cleared.
                    if (selectedOption == "date")
                        getSortedList = Groups.OrderByDescending(X => X.TransactionDateTotalMs).ToList();
                    if (selectedOption == "amount")
                        getSortedList = Groups.OrderByDescending(X => X._Amount).ToList();
                    if (selectedOption == "payee name")
                        getSortedList = Groups.OrderByDescending(X => X.PayeeName).ToList();
                    if (selectedOption == "status")
                        getSortedList = Groups.OrderByDescending(X => X.Status).ToList();
                    // Groups is refilled in place rather than replaced, keeping the same instance
                    // that List refers to.
                    Groups.Clear();
                    foreach (var item in getSortedList)
                    {
                        Groups.Add(item);
                    }
                    if (Groups.Count > 0)
                    {
                        HeadingText = "Displaying 1- " + Groups.Count.ToString() + " of " + Groups.Count.ToString() + " Completed Transactions";
                    }
                    else
                    {
                        HeadingText = string.Empty;
                    }
                    List = Groups;
                    LoaderPopup.CloseAllPopup();
                }

                if (!string.IsNullOrEmpty(CompletedFilterPage.getFilterOption))
                {
                    
                    var selectedOption = CompletedFilterPage.getFilterOption;
                    if (selectedOption.ToLower() != "all")
                    {
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup(), true);
                        var getFilteredList = new List<GetCompletedTransactionsData>();
                        TransactionType type;
                        // TryParse is case-sensitive here and its result is ignored; on failure
                        // type keeps the enum's default. The chosen letter's character code is the
                        // value matched against AsciiType, and anything not listed maps to W: Fee
                        // gives F, which is 70.
                        Enum.TryParse(selectedOption, out type);
                        char getValue = (type == TransactionType.Deposits) ? 'D' : (type == TransactionType.Fee) ? 'F' : (type == TransactionType.Payment) ? 'P' : (type == TransactionType.Advance) ? 'B' : (type == TransactionType.Manual) ? 'M' : (type == TransactionType.Repayment) ? 'C' : (type == TransactionType.Reversal) ? 'R' : 'W';
                        int ValuetoMatch = Convert.ToInt32(getValue);
                        getFilteredList = UnfilteredGroups.Where(X => X.AsciiType == ValuetoMatch).ToList();
                        Groups.Clear();
                        foreach (var item in getFilteredList)
                        {
                            // The rows come from UnfilteredGroups, so flags set while shown before are
                            // cleared: each row starts collapsed with its balance hidden.
                            item.IsViewVisible = false;
                            item.Expanded = false;
                            item.StateIcon = "downarrow.png";
                            item.BalanceVisible = false;
                            Groups.Add(item);
                        }
                        if (Groups.Count > 0)
                        {
                            HeadingText = "Displaying 1- " + Groups.Count.ToString() + " of " + Groups.Count.ToString() + " Completed Transactions";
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
                        // All clears both row sets and reloads from the server, restoring every
                        // row in newest-first order; if offline, the load returns early and the
                        // lists stay empty.
                        UnfilteredGroups.Clear();
                        Groups.Clear();
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new LoaderPopup(), true);
                        await ExecuteLoadDataCommand();
                        LoaderPopup.CloseAllPopup();
                    }
                }
                // Every close of the popup resets the checkbox and hides the subtotal, whether or
                // not anything was chosen.
                CheckBoxImage = "check_box_empty.png";
                SubTotalVisible = false;
            }
        }

        /// <summary>
        /// Works like an accordion: every row other than the tapped one is collapsed, and the
        /// tapped row toggles between expanded with the up icon and collapsed with the down icon,
        /// so at most one row is open. The row is located in Groups by Id; List shows the same row
        /// objects, so a List filtered by the subtotal toggle stays as it is.
        /// </summary>
        public System.Windows.Input.ICommand Drop_Image_Command => new Command((getData) =>
        {
            var getCurrentData = getData as GetCompletedTransactionsData;
            if (getCurrentData != null)
            {
                var index = Groups.ToList().FindIndex(a => a.Id == getCurrentData.Id);
                for (int i = 0; i < Groups.Count; i++)
                {
                    if (i!= index)
                    {
                        Groups[i].IsViewVisible = false;
                        Groups[i].Expanded = false;
                        Groups[i].StateIcon = "downarrow.png";
                        RaisePropertyChanged(nameof(List));
                    }
                }

                if (!Groups[index].IsViewVisible)
                {
                    Groups[index].IsViewVisible = true;
                    Groups[index].Expanded = true;
                    Groups[index].StateIcon = "upcarrot.png";
                }
                else
                {
                    Groups[index].IsViewVisible = false;
                    Groups[index].Expanded = false;
                    Groups[index].StateIcon = "downarrow.png";
                }
            }
            RaisePropertyChanged(nameof(List));
        });   

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Because the class lists INotifyPropertyChanged again, this public event becomes the
        /// interface's event, so listeners through the interface receive only the notifications
        /// raised here, not the base collection's own Count and indexer notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
