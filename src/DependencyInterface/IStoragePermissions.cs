/*
 * Platform service contract with one parameterless void method that asks for a permission.
 */
namespace SydeVex.DependencyInterface
{
    public interface IStoragePermissions
    {
        void GetContactPermissions();
    }
}
