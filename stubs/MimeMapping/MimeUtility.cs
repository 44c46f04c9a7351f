// Stands in for the MimeMapping package's MimeUtility (the package is not served): the framework's own table of file extensions.
namespace MimeMapping
{
    public static class MimeUtility
    {
        public const string UnknownMimeType = "application/octet-stream";

        public static string GetMimeMapping(string file) =>
            string.IsNullOrEmpty(file) ? UnknownMimeType : System.Web.MimeMapping.GetMimeMapping(file);
    }
}
