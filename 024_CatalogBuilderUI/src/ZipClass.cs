using System.IO;
using System.IO.Compression;

namespace CatalogBuilderUI
{
    /// <summary>Packs a folder into a zip file (the content pack of a built catalog).</summary>
    public static class ZipClass
    {
        /// <summary>Writes every file under the folder, with its path below it, into the zip file; an existing zip is replaced.</summary>
        public static void ZipFileMain(string folder, string zipFile)
        {
            if (File.Exists(zipFile))
                File.Delete(zipFile);
            ZipFile.CreateFromDirectory(folder, zipFile);
        }
    }
}
