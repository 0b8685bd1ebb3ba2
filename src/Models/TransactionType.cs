/*
 * Transaction kinds backed by character codes; casting gives the letter, for example Advance to
 * 'B'.
 */
namespace SydeVex.Models
{
    public enum TransactionType
    {
        Payment = 'P',
        Withdrawal = 'W',
        Deposits = 'D',
        Fee = 'F',
        Advance = 'B',
        Repayment = 'C',
        Reversal = 'R',
        Manual = 'M',
        None = 'X'
    }
}
