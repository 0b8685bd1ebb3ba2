/*
 * Raw record for one completed transaction, which CompletedClientTransactionModel wraps; only
 * TransactionDateTime contains logic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SydeVex.Models
{
    public class CompletedTransactionsDetails
    {
        /// <summary>
        /// type is the numeric code that the model exposes as AsciiType and that filters, amount
        /// colors and subtotal signs depend on.
        /// </summary>
        public int type { get; set; }
        public string StatusImage { get; set; }
        public double transactionDateTotalMs { get; set; }
        public int AsciiType { get; set; }
        public string typeDescription { get; set; }
        public string accountId { get; set; }
        public string transactionDate { get; set; }
        /// <summary>
        /// Reads the first nine characters as dd-MMM-yy in the invariant culture and drops the
        /// time; any failure, whether a null, short or differently formatted value, returns null
        /// instead of throwing.
        /// </summary>
        public DateTime? TransactionDateTime
        {
            get
            {
                try
                {
                    return DateTime.ParseExact(transactionDate.Substring(0, 9), "dd-MMM-yy", CultureInfo.InvariantCulture);
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Unlike amount, the balance is text and is shown without number formatting.
        /// </summary>
        public string balanceAmount { get; set; }
        public string description { get; set; }
        public double amount { get; set; }
        public string payeeName { get; set; }
        public string status { get; set; }
        public string typeDetail { get; set; }
        public string typeDesc { get; set; }
        public string typeDetailDesc { get; set; }
        public string id { get; set; }
        public DateTime createdDate { get; set; }
        public DateTime modifiedDate { get; set; }
        public string modifiedBy { get; set; }
        /// <summary>
        /// These paging and error members follow the same pattern as those on ClientDetails and
        /// ContactDetails.
        /// </summary>
        public int pageNumber { get; set; }
        public int itemsPerPage { get; set; }
        public int totalPages { get; set; }
        public List<Error> errors { get; set; }
        public bool hasErrors { get; set; }
        public bool hasWarnings { get; set; }
        public string authorized { get; set; }
    }
}
