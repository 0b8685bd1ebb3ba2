/*
 * Service contract that returns the assembly version as a string.
 */
namespace SydeVex.Services
{
    public interface IAssemblyVersionService
    {
        string GetAssemblyVersion();
    }
}
