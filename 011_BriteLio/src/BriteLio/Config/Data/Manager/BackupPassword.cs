using System.Security.Cryptography;
using System.Text;
using BriteLio.Common.Extensions.Security;

namespace BriteLio.Config.Data.Manager
{
    /// <summary>
    /// Encrypts the passwords that a configuration backup carries (WLAN, personal and pull
    /// printing), so the backup file does not hold them in plain text.
    /// </summary>
    public static class BackupPassword
    {
        private static readonly byte[] CryptKey = SHA256.HashData(Encoding.UTF8.GetBytes("BriteLio.Config backup password"));
        private static readonly byte[] AuthKey = SHA256.HashData(Encoding.UTF8.GetBytes("BriteLio.Config backup password tag"));

        /// <summary>Null for a null or empty password.</summary>
        public static byte[] Encrypt(string password) =>
            string.IsNullOrEmpty(password) ? null : EncryptionUtility.EncryptAesThenHmac(password, CryptKey, AuthKey, 16);

        public static string Decrypt(byte[] encrypted) =>
            encrypted == null || encrypted.Length == 0 ? null : EncryptionUtility.DecryptAesThenHmac(encrypted, CryptKey, AuthKey, 16);
    }
}
