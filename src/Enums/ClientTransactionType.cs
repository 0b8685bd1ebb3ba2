/*
 * Client transaction kinds numbered from 0 in declaration order, so Payment is 0 and also the
 * default value.
 */
namespace SydeVex.Enums
{
    /// <summary>
    /// Unlike TransactionType, whose values are character codes, this enum has Draft and SplitFee
    /// and has no Deposits. Adding a member before SplitFee would renumber everything after it,
    /// moving None from 8, for example.
    /// </summary>
    public enum ClientTransactionType
    {
        /// <summary>
        /// Payment
        /// </summary>
        Payment,

        /// <summary>
        /// Withdrawal
        /// </summary>
        Withdrawal,

        /// <summary>
        /// Draft
        /// </summary>
        Draft,

        /// <summary>
        /// Fee
        /// </summary>
        Fee,

        /// <summary>
        /// Advance
        /// </summary>
        Advance,

        /// <summary>
        /// Repayment
        /// </summary>
        Repayment,

        /// <summary>
        /// Reversal
        /// </summary>
        Reversal,

        /// <summary>
        /// Manual
        /// </summary>
        Manual,

        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Split Fee
        /// </summary>
        SplitFee
    }
}
