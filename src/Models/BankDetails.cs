/*
 * Holds one bank account as listed by GetBankDetails: routing and account numbers, bank name and
 * account type as strings, plus the same id, audit, paging and error fields as AddressDetails.
 */
using System;
using System.Collections.Generic;

namespace SydeVex.Models
{
    public class BankDetails
    {
        public string routingNumber { get; set; }
        public string accountNumber { get; set; }
        public string bankName { get; set; }
        public string accountType { get; set; }
        public List<Error> errors { get; set; }
        public string id { get; set; }
        public DateTime createdDate { get; set; }
        public DateTime modifiedDate { get; set; }
        public string modifiedBy { get; set; }
        public int pageNumber { get; set; }
        public int itemsPerPage { get; set; }
        public int totalPages { get; set; }
        public bool hasErrors { get; set; }
        public bool hasWarnings { get; set; }
    }
}
