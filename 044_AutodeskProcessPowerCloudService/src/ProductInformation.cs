using System.Diagnostics;
using System.Reflection;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// The running product's name and version, as the cloud services send them in their request headers: read from
    /// the program that hosts this library.
    /// </summary>
    internal static class ProductInformation
    {
        private static readonly FileVersionInfo s_info =
            FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? typeof(ProductInformation).Assembly).Location);

        public static string ProductName => s_info.ProductName ?? string.Empty;

        public static string ProductVersion => s_info.ProductVersion ?? string.Empty;
    }
}
