/*
 * Three plain records: a client entry under a company, a company's settings with its policy
 * entries, and the policy entry itself, all with lowercase property names and no behavior.
 */
using System.Collections.Generic;

namespace SydeVex.Models
{
    public class CompanyDetails
    {
        public string companyId { get; set; }
        public string drcId { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string ssn { get; set; }
        /// <summary>
        /// dob is kept as text here, unlike the DateTime used in ClientDetails, so no date parsing
        /// happens on assignment.
        /// </summary>
        public string dob { get; set; }
        public string phoneNumber { get; set; }
        public string emailAddress { get; set; }
        public string active { get; set; }
        public string sendStatement { get; set; }
        public string draftsAuthorized { get; set; }
        public string policyGroupId { get; set; }
    }

    public class CompanyAuthDetails
    {
        public string name { get; set; }
        public string active { get; set; }
        public string phoneNumber { get; set; }
        public string faxNumber { get; set; }
        public string autoAuthorizeDebits { get; set; }
        public string autoAuthorizePayments { get; set; }
        public string id { get; set; }
        /// <summary>
        /// Stays null until assigned; nothing initializes the list.
        /// </summary>
        public List<PolicyData> companyPolicyData { get; set; }
    }

    /// <summary>
    /// Each entry ties a policyGroupId to a companyId; every setting is a string.
    /// </summary>
    public class PolicyData
    {
        public string policyGroupId { get; set; }
        public string companyId { get; set; }
        public string businessType { get; set; }
        public string forwardChanges { get; set; }
        public string autoAuthFees { get; set; }
        public string autoAuthPayments { get; set; }
        public string programType { get; set; }
        public string tsrExemptDefault { get; set; }
    }
}
