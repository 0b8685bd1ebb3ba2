/*
 * Platform service contract with one method that closes the application.
 */
namespace SydeVex.DependencyInterface
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
