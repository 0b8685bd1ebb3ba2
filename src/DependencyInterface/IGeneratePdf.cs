/*
 * Platform service contract with one method that takes a file name and returns a string.
 */
namespace SydeVex.DependencyInterface
{
    public interface IGeneratePdf
    {
        string SaveFiles(string filename);
    }
}
