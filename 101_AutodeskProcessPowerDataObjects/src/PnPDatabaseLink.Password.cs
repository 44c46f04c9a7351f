using System.Security.Cryptography;
using System.Text;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabaseLink
    {
        /// <summary>
        /// The password in the form a link file keeps it: protected for the current user, as
        /// Base64 text.
        /// </summary>
        public string Encrypt(string password)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        public string Decrypt(string encrypted)
        {
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
