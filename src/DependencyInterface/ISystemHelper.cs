/*
 * Platform service contract for a temporary directory path, the default system font name, and
 * downloading a file.
 */
using System;

namespace SydeVex.DependencyInterface
{
    public interface ISystemHelper
    {
        string GetTemporaryDirectory(String path);

        String GetDefaultSystemFont();

        void DownloadFile(string path);
    }
}
