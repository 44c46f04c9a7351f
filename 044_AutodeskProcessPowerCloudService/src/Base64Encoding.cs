using System;
using System.Linq;
using System.Text;

namespace Autodesk.ProcessPower.CloudService
{
    internal class Base64Encoding
    {
        /// <summary>
        /// Accepts URL-safe Base64 without padding and decodes it as UTF-8; any failure returns
        /// false with an empty string.
        /// </summary>
        public static bool TryBase64Decode(string base64EncodedData, out string str)
        {
            str = string.Empty;
            try
            {
                string modifiedEncoded = base64EncodedData;
                modifiedEncoded = modifiedEncoded.Replace('-', '+'); // 62nd char of encoding
                modifiedEncoded = modifiedEncoded.Replace('_', '/'); // 63rd char of encoding
                // A length remainder of 1 cannot be valid Base64, so it is left as is and decoding
                // fails.
                switch (modifiedEncoded.Length % 4) // check padding required
                {
                    case 0: break; // no pad chars in this case
                    case 2: modifiedEncoded += "=="; break; // two pad chars
                    case 3: modifiedEncoded += "="; break; // one pad char
                    default: break;
                }
                // Works on the translated string, e.g. "YWI" gets padded to "YWI=" and decodes to
                // "ab".
                var base64EncodedBytes = Convert.FromBase64String(modifiedEncoded);
                str = Encoding.UTF8.GetString(base64EncodedBytes);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // we need to extract "<bucket>.<folder>.<file>" from base64 encoded string.
        public static string ExtractProjectId(string encoded)
        {
            string decodedString = string.Empty;
            string projectId = encoded;
            if (TryBase64Decode(encoded, out decodedString))
            {
                if (decodedString.Contains("#"))
                {
                    projectId = decodedString.Substring(decodedString.IndexOf("#", StringComparison.Ordinal) + 1);
                }
            }
            return projectId;
        }
    }
}
