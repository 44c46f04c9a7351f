using System.Security.Cryptography;

namespace AcBlockIndexPipeline
{
    internal static class Utils
    {
        /// <summary>
        /// SHA-1 of a file's contents as lowercase hex, the form the exporter writes as the drawing's checksum.
        /// </summary>
        public static string SHA1Hash(string filePath)
        {
            using (var stream = File.OpenRead(filePath))
            using (var sha1 = SHA1.Create())
                return ToHex(sha1.ComputeHash(stream));
        }

        public static string SHA1Hash(byte[] data)
        {
            using (var sha1 = SHA1.Create())
                return ToHex(sha1.ComputeHash(data));
        }

        private static string ToHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }
    }
}
