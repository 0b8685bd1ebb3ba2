/*
 * Wraps one raw scheduled transaction for display: the same display values as a completed one,
 * plus the raw record, its authorized flag and modifier for the authorization request, and the
 * numeric type code that request sends back.
 */
namespace SydeVex.Models
{
    public class ScheduledClientTransactionModel : CompletedClientTransactionModel
    {
        public ScheduledClientTransactionModel(CompletedTransactionsDetails completedTransactionsDetails)
            : base(completedTransactionsDetails)
        {
            Dto = completedTransactionsDetails;
        }

        public CompletedTransactionsDetails Dto { get; }
        public string Authorized => Dto.authorized;
        public string ModifiedBy => Dto.modifiedBy;
        public new int Type => Dto.type;
    }
}
