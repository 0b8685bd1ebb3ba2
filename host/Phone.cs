/*
 * The phone's part for the headless run: the dependency services the app's code asks for, the
 * version service, and PDFsharp fonts from the DejaVu family installed by fonts-dejavu-core.
 */
using System;
using System.IO;
using PdfSharp.Fonts;
using SydeVex.DependencyInterface;
using SydeVex.Services;
using TinyIoC;
using Xamarin.Forms;

namespace SydeVex.Host
{
    /// <summary>
    /// DataDirectory and Downloads are static and shared by the helper classes below. Setup must
    /// run before the app asks for a file path, because GetLocalFilePath and GetTemporaryDirectory
    /// build on DataDirectory, which stays null until then.
    /// </summary>
    public static class Phone
    {
        /// <summary>Where the app keeps its database and writes statements.</summary>
        public static string DataDirectory { get; private set; }

        /// <summary>The statements the app handed on for download, newest last.</summary>
        public static System.Collections.Generic.List<string> Downloads { get; } = new System.Collections.Generic.List<string>();

        public static void Setup(string dataDirectory)
        {
            // CreateDirectory does nothing if the folder already exists. FullName makes the path
            // absolute, so later Path.Combine results do not depend on the working directory.
            DataDirectory = Directory.CreateDirectory(dataDirectory).FullName;
            Headless.HeadlessPlatform.Init();
            DependencyService.RegisterSingleton<IFileHelper>(new FileHelper());
            DependencyService.RegisterSingleton<ISystemHelper>(new SystemHelper());
            DependencyService.RegisterSingleton<IDeviceVersion>(new DeviceVersion());
            DependencyService.RegisterSingleton<IStoragePermissions>(new StoragePermissions());
            // This is a second DeviceVersion instance, registered with TinyIoC rather than
            // DependencyService. Both instances read the same static version.
            TinyIoCContainer.Current.Register<IAssemblyVersionService>(new DeviceVersion());
            // A resolver that is already set, for example by an earlier Setup call, is kept.
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        class FileHelper : IFileHelper
        {
            public string GetLocalFilePath(string filename) => Path.Combine(DataDirectory, filename);
        }

        class SystemHelper : ISystemHelper
        {
            /// <summary>
            /// The path argument is ignored. Every call returns DataDirectory/statements and
            /// creates that folder if it is missing.
            /// </summary>
            public string GetTemporaryDirectory(string path) => Directory.CreateDirectory(Path.Combine(DataDirectory, "statements")).FullName;

            public string GetDefaultSystemFont() => "DejaVu Sans";

            /// <summary>
            /// The file is not copied or opened. Its path is only recorded and printed.
            /// </summary>
            public void DownloadFile(string path)
            {
                Downloads.Add(path);
                Console.WriteLine("statement saved: " + path);
            }
        }

        class DeviceVersion : IDeviceVersion, IAssemblyVersionService
        {
            static readonly Version version = typeof(App).Assembly.GetName().Version;

            public string GetVersion() => version.ToString(3);

            public int GetBuild() => version.Revision;

            public string GetAssemblyVersion() => version.ToString();
        }

        class StoragePermissions : IStoragePermissions
        {
            public void GetContactPermissions() { }
        }

        class DejaVuFontResolver : IFontResolver
        {
            const string Folder = "/usr/share/fonts/truetype/dejavu";

            /// <summary>
            /// The family name and the italic flag are ignored. For example, a bold request gives
            /// the face "DejaVuSans-Bold", which GetFont turns into Folder/DejaVuSans-Bold.ttf. If
            /// that file is missing, ReadAllBytes throws.
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) =>
                new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");

            public byte[] GetFont(string faceName) => File.ReadAllBytes(Path.Combine(Folder, faceName + ".ttf"));
        }
    }
}
