using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BriteLio.Common.Extensions.Security
{
    /// <summary>
    /// See https://github.com/defuse/php-encryption/blob/master/CryptoDetails.md 
    /// </summary>
    public static class EncryptionUtility
    {
        public class EncryptionException : Exception 
        { 
            public EncryptionException(string message) : base(message) { }
        }

        /// <summary>
        /// Encrypt and then authenticate with a hash using the Encrypt-Then-MAC (EtM) method.
        /// </summary>
        /// <param name="plainText">plain text to be encrypted</param>
        /// <param name="cryptKey">secret key used to encypt</param>
        /// <param name="authKey">different secret key used to hash the encrypted text</param>
        /// <param name="IVLength">Length of Initialization Vector.</param>
        /// <returns>IV, encrypted text and the 32 byte authentication tag joined together</returns>
        public static byte[] EncryptAesThenHmac(string plainText, byte[] cryptKey, byte[] authKey, int IVLength)
        {
            // Basic Usage Error Checks
            if (plainText == null)
                throw new ArgumentNullException("plainText");
            // Both keys must be non-empty. The AES key must be 16, 24 or 32 bytes, or setting it
            // throws.
            if (cryptKey == null || cryptKey.Length == 0)
                throw new ArgumentNullException("cryptKey");
            if (authKey == null || authKey.Length == 0)
                throw new ArgumentNullException("authKey");
            if (IVLength < 1)
                throw new ArgumentException("Invalid IV length!", "IVLength");

            // AES requires the IV to match its 16-byte block size, so any other IVLength throws
            // once the IV is set.
            var IV = new byte[IVLength];

            // Use a good source of randomness
            using (var randomGenerator = RandomNumberGenerator.Create()) {
                // A new random IV for each message means that encrypting the same text twice gives
                // different output.
                randomGenerator.GetBytes(IV);
            }

            var cipherText = EncryptStringToBytesAes(plainText, cryptKey, IV);

            // Generate authentication tag of encrypted message
            using (var hmac = new HMACSHA256(authKey))
            {
                // Prepare byte[] to hold (IV + cipherText + Authentication Tag)
                var encryptedMessageWithIVAndAT = new byte[IV.Length + cipherText.Length + hmac.HashSize / 8];

                // Copy IV into encryptedMessageWithIVAndAT and cipherText into encryptedMessageWithIVAndAT
                Array.Copy(IV, 0, encryptedMessageWithIVAndAT, 0, IV.Length);
                // Layout is IV | ciphertext | 32-byte HMAC-SHA256 tag. Example: a 16-byte IV and a
                // 5-character ASCII text (one padded 16-byte block) give 16 + 16 + 32 = 64 bytes.
                Array.Copy(cipherText, 0, encryptedMessageWithIVAndAT, IV.Length, cipherText.Length);

                // Copy Authentication Tag into encryptedMessageWithIVAndAT
                var authTag = hmac.ComputeHash(encryptedMessageWithIVAndAT, 0, IV.Length + cipherText.Length);
                // The tag covers the IV and the ciphertext, so changing either one makes
                // authentication fail. The tag is appended last.
                Array.Copy(authTag, 0, encryptedMessageWithIVAndAT, IV.Length + cipherText.Length, authTag.Length);

                return encryptedMessageWithIVAndAT;
            }
        }

        /// <summary>
        /// Authenticate then decrypt using the Encrypt-Then-MAC (EtM) method.
        /// </summary>
        /// <param name="authenticatedCipherText"></param>
        /// <param name="cryptKey">secret key used to decypt</param>
        /// <param name="authKey">different secret key used to hash the encrypted text</param>
        /// <param name="IVLength"></param>
        /// <returns></returns>
        public static string DecryptAesThenHmac(byte[] authenticatedCipherText, byte[] cryptKey, byte[] authKey, int IVLength)
        {
            // cryptKey, authKey and IVLength must be the same values used by EncryptAesThenHmac.
            if (cryptKey == null || cryptKey.Length == 0)
                throw new ArgumentNullException("cryptKey");
            if (authKey == null || authKey.Length == 0)
                throw new ArgumentNullException("authKey");
            if (IVLength < 1)
                throw new ArgumentException("Invalid IV length!", "IVLength");

            using (var hmac = new HMACSHA256(authKey))
            {
                var authLength = hmac.HashSize / 8;
                // The minimum is IV plus 32 bytes. Input of exactly that length has empty
                // ciphertext, which DecryptStringFromBytesAes rejects.
                if (authenticatedCipherText == null || authenticatedCipherText.Length < IVLength + authLength)
                    throw new ArgumentException("Invalid cipher text length!", "authenticatedCipherText");

                // The tag is recomputed over everything except the last 32 bytes. This happens
                // before any decryption, so altered input never reaches the AES padding check.
                var authTag = hmac.ComputeHash(authenticatedCipherText, 0, authenticatedCipherText.Length - authLength);

                // Obtain auth tag from encryptedMessageWithIVAndAT
                var originAuthTag = new byte[authLength];
                // The stored tag is the last authLength bytes.
                Array.Copy(authenticatedCipherText, authenticatedCipherText.Length - authLength, originAuthTag, 0, authLength);

                // Authenticate
                if (originAuthTag.SlowConstantTimeEquals(authTag) == false)
                    throw new EncryptionException("Encrypted data is not authentic!");

                // Obtain IV from encryptedMessageWithIVAndAT
                var IV = new byte[IVLength];
                // The IV is taken from the front, with the same length as at encryption.
                Array.Copy(authenticatedCipherText, 0, IV, 0, IV.Length);

                // Obtain cipher text from encryptedMessageWithIVAndAT
                var cipherText = new byte[authenticatedCipherText.Length - IV.Length - originAuthTag.Length];
                Array.Copy(authenticatedCipherText, IV.Length, cipherText, 0, cipherText.Length);

                // If cryptKey is wrong but authKey is right, the tag check passes. Decryption then
                // throws CryptographicException on bad padding or returns garbled text.
                return DecryptStringFromBytesAes(cipherText, cryptKey, IV);
            }
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/system.security.cryptography.aes%28v=vs.110%29.aspx
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="key"></param>
        /// <param name="IV"></param>
        /// <returns></returns>
        public static byte[] EncryptStringToBytesAes(string plainText, byte[] key, byte[] IV)
        {
            // Check arguments.
            if (plainText == null)
                throw new ArgumentNullException("plainText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;

            // Create an Aes object
            // with the specified key and IV.
            using (var aesAlg = Aes.Create()) {
                // Aes.Create defaults to CBC with PKCS7 padding. Output is a whole number of
                // 16-byte blocks and is at least one block, even for empty text.
                aesAlg.Key = key;
                aesAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt, Encoding.UTF8)) {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                    }
                    // Read only after the writer and the CryptoStream are disposed. Disposing them
                    // writes the final padded block.
                    encrypted = msEncrypt.ToArray();
                }
            }


            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/system.security.cryptography.aes%28v=vs.110%29.aspx
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="key"></param>
        /// <param name="IV"></param>
        /// <returns></returns>
        public static string DecryptStringFromBytesAes(byte[] cipherText, byte[] key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (key == null || key.Length == 0)
                throw new ArgumentNullException("key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (var aesAlg = Aes.Create()) {
                // Key and IV must match the encryption. Both sides use the same CBC/PKCS7 defaults
                // from Aes.Create.
                aesAlg.Key = key;
                aesAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    // Padding is checked when the last block is read. A mismatch throws
                    // CryptographicException out of ReadToEnd.
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt, Encoding.UTF8))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }
    }
}
