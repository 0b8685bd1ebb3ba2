/*
 * Stand-in for Syncfusion.Licensing, which no registry here serves. It accepts no key as valid:
 * the app runs unlicensed, as it does with its placeholder key.
 */
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
