/*
 * Platform service contract whose one method returns a device version check as a boolean.
 */
namespace SydeVex.DependencyInterface
{
    public interface IDetectDevice
    {
        bool CheckDeviceVersion();
    }
}
