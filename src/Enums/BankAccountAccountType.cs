/*
 * Bank account kinds. None is 0, so a field of this type that is never set reads as None.
 */
namespace SydeVex.Enums
{
    
    public enum BankAccountAccountType
    {
        /// <summary>
        /// None
        /// </summary>
        None,

        /// <summary>
        /// Checking account
        /// </summary>
        Checking,

        /// <summary>
        /// Savings account
        /// </summary>
        Savings
    }
}
