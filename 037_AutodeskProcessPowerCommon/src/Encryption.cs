using System;
using System.Security.Cryptography;
using System.Text;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>Hashes for stable identifiers.</summary>
    public static class Encryption
    {
        /// <summary>A GUID that is the same for the same text: the MD5 hash of its UTF-8 bytes.</summary>
        public static Guid ComputeHashGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }
    }
}
