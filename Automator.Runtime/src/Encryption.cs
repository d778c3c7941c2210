using System;
using System.Security.Cryptography;
using System.Text;

namespace Automator.Globals
{
    /// <summary>
    /// Encrypts text for the current user with the Windows data-protection API, as Base64; the
    /// settings file keeps saved passwords this way.
    /// </summary>
    public static class Encryption
    {
        public static string EncryptString(string value)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
        }

        public static string DecryptString(string value)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
        }
    }
}
