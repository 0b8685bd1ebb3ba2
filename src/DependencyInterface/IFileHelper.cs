/*
 * Platform service contract that turns a file name into a local file path string.
 */
namespace SydeVex.DependencyInterface
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
