/*
 * Wraps one raw CompletedTransactionsDetails and turns its fields into display values: currency
 * text, a status name and icon, a red or black amount color, and a numeric timestamp for sorting.
 * Each getter reads the wrapped record on every access, so nothing is cached; CompletedGroup
 * builds these, sorts them by TransactionDateTotalMs and copies their values into row objects.
 */
using System;
using Xamarin.Forms;

namespace SydeVex.Models
{
    /// <summary>
    /// Provides Completed Client Transactions information for display.
    /// </summary>
    public class CompletedClientTransactionModel
    {
        private readonly CompletedTransactionsDetails dto;

        public CompletedClientTransactionModel(CompletedTransactionsDetails completedTransactionsDetails)
        {
            dto = completedTransactionsDetails;
        }

        public string Id => dto.id;
        public string AccountId { get; set; }
        /// <summary>
        /// The n format groups digits and uses the current culture's decimal count, so under en-US
        /// 1234.5 becomes $1,234.50.
        /// </summary>
        public string Amount => "$" + string.Format("{0:n}", dto.amount);
        /// <summary>
        /// Payment and Fee are the same two types that CompletedGroup.CalculateTotal subtracts, so red
        /// amounts are the ones counted negative in the subtotal.
        /// </summary>
        public Color AmountColor => (dto.type == (int)TransactionType.Payment || dto.type == (int)TransactionType.Fee) ? Color.Red : Color.Black;
        public int AsciiType => dto.type;
        /// <summary>
        /// balanceAmount is a string, and a format item applied to a string is ignored, so the raw
        /// text is prefixed as is: 1500.5 shows as $1500.5.
        /// </summary>
        public string Balance => "$" + string.Format("{0:n}", dto.balanceAmount);

        public string ConvertedStatus
        {
            get
            {
                switch (dto.status.ToUpper())
                {
                    case "C":
                        return "Cleared";
                    case "R":
                        return "Reversed";
                    case "P":
                        return "Pending";
                    case "H":
                        return "Hold";
                    case "V":
                        return "Void";
                    case "N":
                        return "NSF";
                    case "X":
                        return "Cancelled";
                    default:
                        return string.Empty;
                }
            }
        }
        public string Description => dto.description;

        public string DraftType => dto.typeDesc;

        public string IsCheckImageLinked { get; set; }

        public string Memo => dto.typeDetailDesc;
        public string PayeeName => dto.payeeName;
        public double SortableAmount => dto.amount;
        public string Status => dto.status;
        public string StatusImage
        {
            get
            {
                // Unlike ConvertedStatus, unmatched codes fall to the failed icon, so N, V, X and
                // any unknown code all show it.
                switch (dto.status.ToUpper())
                {
                    case "C":
                    case "R":
                        return "cleared.png";
                    case "H":
                    case "P":
                        return "inactive.png";
                    default:
                        return "failed.png";
                }
            }
        }

        /// <summary>
        /// Keeps the first nine characters, the dd-MMM-yy date part; a non-empty value shorter than
        /// nine throws.
        /// </summary>
        public string TransactionDate => !string.IsNullOrEmpty(dto.transactionDate) ? dto.transactionDate.Substring(0, 9) : string.Empty;
        public double TransactionDateTotalMs
        {
            get
            {
                // An empty or date-only value has no time part to read and gets 0 too.
                var strdat = (dto.transactionDate ?? string.Empty).Split(' ');
                if (strdat.Length < 3)
                {
                    return 0;
                }
                var spltDate = strdat[0].Split('-');
                var spltTime = strdat[1].Split('.');
                var str = spltDate[0] + "-" + spltDate[1] + "-" + spltDate[2] + " " + spltTime[0] + ":" + spltTime[1] + ":" + spltTime[2] + " " + strdat[2];
                if (DateTime.TryParseExact(str, "dd-MMM-yy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result)
                    ) {
                    DateTime BaseDateTime = new DateTime(2001, 1, 1);
                    var ticks = result.Ticks - BaseDateTime.Ticks;
                    TimeSpan ts = new TimeSpan(ticks);
                    if (spltTime != null && spltTime.Length>3) {
                        return ts.TotalMilliseconds + Convert.ToInt32(spltTime[3]);
                    }
                    return ts.TotalMilliseconds;
                } else {
                    return 0;
                }

            }
        }
        public string Type => dto.typeDescription.ToLower() == "draft" ? "Deposit" : dto.typeDescription;

        public string TypeDesc => dto.typeDesc;
        public string TypeDescription => dto.typeDescription;
    }
}
