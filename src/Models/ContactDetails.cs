/*
 * Plain contact record with name, birth date and identity fields, an id and audit stamps, plus
 * paging and error members like those on ClientDetails; it has no behavior.
 */
using System;
using System.Collections.Generic;

namespace SydeVex.Models
{
    public class ContactDetails
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string middleInitial { get; set; }
        public DateTime dob { get; set; }
        public string ssn { get; set; }
        public List<Error> errors { get; set; }
        public string id { get; set; }
        public DateTime createdDate { get; set; }
        public DateTime modifiedDate { get; set; }
        public string modifiedBy { get; set; }
        public int pageNumber { get; set; }
        public int itemsPerPage { get; set; }
        public int totalPages { get; set; }
        /// <summary>
        /// These flags are set independently of the errors list.
        /// </summary>
        public bool hasErrors { get; set; }
        public bool hasWarnings { get; set; }
    }
}
