/*
 * Platform service contract giving the device or app version as text and its build as an integer.
 */
namespace SydeVex.DependencyInterface
{
    public interface IDeviceVersion
    {
        /// <summary>
        /// device/app version
        /// </summary>
        /// <returns></returns>
        string GetVersion();

        /// <summary>
        /// device/app build
        /// </summary>
        /// <returns></returns>
        int GetBuild();
    }
}
