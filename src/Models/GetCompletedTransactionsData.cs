/*
 * Holds one display row: plain values copied in once, plus IsViewVisible, BalanceVisible,
 * StateIcon and Expanded, which raise change notifications so an expanded or balance-showing row
 * redraws, and a Margin computed from Expanded.
 */
using SydeVex.Views;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SydeVex.Models
{
    public class GetCompletedTransactionsData : INotifyPropertyChanged
    {
        /// <summary>
        /// These backing fields are public; writing them directly changes the value without any
        /// notification.
        /// </summary>
        public bool _isViewVisible;
        private bool _expanded;
        public bool _balanceVisible;
        public string _stateIcon;
        public string StatusImage { get; set; }
        public string Date { get; set; }
        public string Type { get; set; }
        public string Amount { get; set; }
        public double _Amount { get; set; }
        public double TransactionDateTotalMs { get; set; }
        public string PayeeName { get; set; }
        public string Balance { get; set; }
        public string Status { get; set; }
        public int AsciiType { get; set; }
        public Color AmountColor { get; set; }
        public string DraftType { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// Raises its notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsViewVisible
        {
            get { return _isViewVisible; }
            set
            {
                _isViewVisible = value;
                OnPropertyChanged(nameof(IsViewVisible));
            }
        }
        public string Id { get; set; }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies Balance as well as itself, so text bound to Balance re-reads when it is shown
        /// or hidden; setting the same value raises nothing.
        /// </summary>
        public bool BalanceVisible
        {
            get { return _balanceVisible; }
            set
            {
                if (_balanceVisible != value)
                {
                    _balanceVisible = value;
                    OnPropertyChanged(nameof(Balance));
                    OnPropertyChanged(nameof(BalanceVisible));
                }
            }
        }
        public string StateIcon
        {
            get { return _stateIcon; }
            set
            {
                _stateIcon = value;
                OnPropertyChanged(nameof(StateIcon));
            }
        }
        /// <summary>
        /// On iOS the bottom margin is always 7; elsewhere an expanded row gets -7. It is
        /// recomputed on each read, so it relies on the notification raised by Expanded.
        /// </summary>
        public Thickness Margin => Device.RuntimePlatform== "iOS"? new Thickness(7, 0, 7, 7): (Expanded ? new Thickness(7, 0, 7, (-7)) : new Thickness(7, 0, 7, 7));
        /// <summary>
        /// Also raises StateIcon even though it does not set it; the icon itself is set separately
        /// by the caller.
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
                    OnPropertyChanged(nameof(Margin));
                    OnPropertyChanged(nameof(StateIcon));
                }
            }
        }
    }
}
