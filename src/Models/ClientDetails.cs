/*
 * Plain client record with identity, contact, status, balance, audit, paging and error members,
 * and no behavior of its own.
 */
using System;
using System.Collections.Generic;
using SydeVex.Dtos;

namespace SydeVex.Models
{
    public class ClientDetails
    {
        public string CompanyId { get; set; }
        public string DrcId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleInitial { get; set; }
        public string Ssn { get; set; }
        public DateTime Dob { get; set; }
        public string PhoneNumber { get; set; }
        public string EmailAddress { get; set; }
        public string ChallengePhrase { get; set; }
        /// <summary>
        /// These status flags are strings, not booleans, so callers compare text.
        /// </summary>
        public string Active { get; set; }
        public string SendStatement { get; set; }
        public string DraftsAuthorized { get; set; }
        public double Balance { get; set; }
        public double PendingBalance { get; set; }
        public string PolicyGroupId { get; set; }
        /// <summary>
        /// Typed as object, so these accept any value or null; callers must check the runtime type
        /// before using them as dates.
        /// </summary>
        public object CloseScheduledDate { get; set; }
        public object ClosedDate { get; set; }
        public string Id { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public int PageNumber { get; set; }
        public int ItemsPerPage { get; set; }
        public int TotalPages { get; set; }
        public List<ErrorDto> Errors { get; set; }
        /// <summary>
        /// HasErrors and HasWarnings are set independently and are not computed from Errors.
        /// </summary>
        public bool HasErrors { get; set; }
        public bool HasWarnings { get; set; }
    }
}
