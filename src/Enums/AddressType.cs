/*
 * Address owner kinds: client, company or payee. Client is 0 and therefore the default value.
 */
namespace SydeVex.Enums
{
    public enum AddressType
    {
        /// <summary>
        /// Client.
        /// </summary>
        Client,

        /// <summary>
        /// Company.
        /// </summary>
        Company,

        /// <summary>
        /// Payee.
        /// </summary>
        Payee
    }
}
