/*
 * Page title kinds numbered 0 to 3 in declaration order.
 */
namespace SydeVex.Enums
{
    public enum PageTitleType
    {
        Completed,
        MyAccount,
        Overview,
        Scheduled
    }
}
