using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DalroTo.BriteLio.Common.Extensions.Security
{
    /// <summary>
    /// Stored form is "iterations:base64(salt):base64(hash)". Validation reads all three values
    /// back, so changing the constants affects only new hashes.
    /// </summary>
    internal static class PasswordHashUtility
    {
        // These constants may be changed without breaking existing hashes.
        private const int SaltByteSize = 24;
        private const int HashByteSize = 24;
        private const int Pbkdf2Iterations = 1300000;

        enum Indices
        {
            Iteration = 0,
            Salt,
            Pbkdf2
        }

        /// <summary>
        /// Creates a salted pbkdf2 hash of the password.
        /// </summary>
        /// <param name="password">The password to hash.</param>
        /// <returns>The hash of the password.</returns>
        public static string CreateHash(string password)
        {
            // Generate a random salt
            // Salt is used to hash the password
            RNGCryptoServiceProvider csprng = new RNGCryptoServiceProvider();
            byte[] salt = new byte[SaltByteSize];
            csprng.GetBytes(salt);

            // Hash the password and encode the parameters
            byte[] hash = Pbkdf2(password, salt, Pbkdf2Iterations, HashByteSize);
            // A 24-byte salt or hash encodes to 32 base64 characters.
            return Pbkdf2Iterations + ":" +
                Convert.ToBase64String(salt) + ":" +
                Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Validates a password given a hash of the correct one.
        /// </summary>
        /// <param name="password">The password to check.</param>
        /// <param name="correctHash">A hash of the correct password.</param>
        /// <returns>True if the password is correct. False otherwise.</returns>
        public static bool ValidatePassword(string password, string correctHash)
        {
            // Extract the parameters from the hash
            if (password == null) throw new ArgumentException(nameof(password));
            if (correctHash == null) throw new ArgumentException(nameof(correctHash));
            var split = correctHash.Split(':');
            // Anything other than exactly three colon-separated fields throws. Bad numbers or
            // base64 throw FormatException from the parsers below.
            if (split.Length != 3)
                throw new Exception("invalid hash ");

            int iterations = Int32.Parse(split[(int)Indices.Iteration]);
            byte[] salt = Convert.FromBase64String(split[(int)Indices.Salt]);
            byte[] hash = Convert.FromBase64String(split[(int)Indices.Pbkdf2]);

            // The output length is taken from the stored hash, so hashes made with another
            // HashByteSize still validate.
            byte[] testHash = Pbkdf2(password, salt, iterations, hash.Length);
            return SlowConstantTimeEquals(hash, testHash);
        }

        public static bool SlowConstantTimeEquals(this IEnumerable<byte> a, IEnumerable<byte> b)
        {
            // Using a plain element-wise comparison can produce a system exception if the arrays are not of equal length. 
            // This version protects against that via manual indexing. 

            // We must have a constant time equals method to avoid a known side channel attack.

            var aBytes = a as byte[] ?? a.ToArray();
            var bBytes = b as byte[] ?? b.ToArray();

            // Unequal lengths make diff nonzero before the loop. For example, 24 ^ 20 = 12. The
            // loop never exits early and covers only the shorter length.
            int diff = aBytes.Length ^ bBytes.Length;
            for (int i = 0; i < aBytes.Length && i < bBytes.Length; i++)
                diff |= aBytes[i] ^ bBytes[i];

            return diff == 0;
        }

        private static byte[] Pbkdf2(string password, byte[] salt, int iterations, int outputBytes)
        {
            // This constructor derives with HMAC-SHA1.
            var pbkdf2 = new Rfc2898DeriveBytes(password, salt);
            pbkdf2.IterationCount = iterations;
            return pbkdf2.GetBytes(outputBytes);
        }
    }
}
