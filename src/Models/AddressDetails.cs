/*
 * Holds one address from the web service, which UpdateAddress reads from the change-request reply.
 * It also has the shared record fields: id, audit dates and user, paging counts, and an error list
 * with hasErrors and hasWarnings flags.
 */
using System;
using System.Collections.Generic;

namespace SydeVex.Models
{
    public class AddressDetails
    {
        public int type { get; set; }
        public string typeDescription { get; set; }
        public string line1 { get; set; }
        public string line2 { get; set; }
        public string city { get; set; }
        public List<Error> errors { get; set; }
        public string state { get; set; }
        public string zipcode { get; set; }
        public string country { get; set; }
        public string id { get; set; }
        /// <summary>
        /// DateTime cannot be null, so a date missing from the JSON is left as DateTime.MinValue.
        /// </summary>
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
