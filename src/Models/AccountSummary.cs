/*
 * Holds one account's number, balance and status, each kept as text.
 */
namespace SydeVex.Models
{
    public class AccountSummary
    {
        public string AccountNumber { get; set; }
        public string Balance { get; set; }
        public string Status { get; set; }
    }
}
