using System;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace BriteLio.Common.Extensions.Security
{

    /// <summary>
    /// The stored format is "iterations:salt:hash", with salt and hash in base64. Validation reads
    /// the iteration count, salt and hash length back from that string.
    /// </summary>
    public static class PasswordHashUtility
    {
        // Salt byte size, hash byte size, and pbkdf2 iterations should not 
        // be altered when generating a password hash for future validation.
        private const int SaltByteSize = 24;
        private const int HashByteSize = 24;
        /// <summary>
        /// 24 bytes encode to 32 base64 characters with no padding, so a new hash is "1000:"
        /// followed by two 32-character parts.
        /// </summary>
        private const int Pbkdf2Iterations = 1300000;

        /// <summary>
        /// Creates a hash (iterations:salt:key) of a password for future validation
        /// </summary>
        /// <param name="password">Password to hash</param>
        /// <returns>Password hash string (1000:base-64 string of salt:base-64 string of key)</returns>
        public static string CreateHash(string password)
        {
            // A new random salt on each call means that the same password hashes differently every
            // time.
            var csprng = new RNGCryptoServiceProvider();

            // Generate a salt
            var salt = new byte[SaltByteSize];
            csprng.GetBytes(salt);

            // Hash the password and encode the parameters
            var hash = Pbkdf2(password, salt, Pbkdf2Iterations, HashByteSize);
            return Pbkdf2Iterations + ":" + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Validates a password given a hash of the correct one.
        /// </summary>
        /// <param name="password">Password to validate</param>
        /// <param name="correctHash">Correct hash to validate agains (1000:base-64 string of salt:base-64 string of key)</param>
        /// <returns>Boolean indicating owner of the password</returns>
        public static bool ValidatePassword(string password, string correctHash)
        {
            // Error checking
            if (password == null)
                throw new ArgumentException("password");
            if (correctHash == null)
                throw new ArgumentException("password");

            // Extract the parameters from the hash
            var split = correctHash.Split(':');
            // Base64 never contains ':', so a well-formed string always splits into exactly three
            // parts.
            if (split.Length != 3)
                throw new Exception("invalid hash ");

            // A non-numeric count throws FormatException, and so does bad base64 in the next two
            // lines.
            var iterations = int.Parse(split[(int)Indices.Iteration]);

            var salt = Convert.FromBase64String(split[(int)Indices.Salt]);
            var hash = Convert.FromBase64String(split[(int)Indices.Pbkdf2]);

            // The hash is derived at the stored hash's length, so the comparison runs over equal
            // lengths.
            var testHash = Pbkdf2(password, salt, iterations, hash.Length);

            return SlowConstantTimeEquals(hash, testHash);
        }

        /// <summary>
        /// Compares two byte arrays in constant time. Works best if the arrays are the same length.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns>True if both byte arrays are equal. False otherwise.</returns>
        public static bool SlowConstantTimeEquals(this IEnumerable<byte> a, IEnumerable<byte> b)
        {
            var bytesA = a as byte[] ?? a.ToArray(); 
            var bytesB = b as byte[] ?? b.ToArray(); 

            // The length difference is folded into diff, so arrays of unequal length never compare
            // equal. The loop has no early exit, so its run time does not depend on where bytes
            // differ.
            var diff = (uint)bytesA.Length ^ (uint)bytesB.Length;
            for (var i = 0; i < bytesA.Length && i < bytesB.Length; i++)
                diff |= (uint)(bytesA[i] ^ bytesB[i]);
            
            return diff == 0;
        }

        /// <summary>
        /// Computes the PBKDF2-SHA1 hash of a password.
        /// </summary>
        /// <param name="password">The password to hash.</param>
        /// <param name="salt">The salt.</param>
        /// <param name="iterations">The PBKDF2 iteration count.</param>
        /// <param name="outputBytes">The length of the hash to generate, in bytes.</param>
        /// <returns></returns>
        private static byte[] Pbkdf2(string password, byte[] salt, int iterations, int outputBytes)
        {
            // This constructor uses HMAC-SHA1. IterationCount must be set before GetBytes to take
            // effect.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt.ToArray()))
            {
                pbkdf2.IterationCount = iterations;
                return pbkdf2.GetBytes(outputBytes);
            }
        }

        /// <summary>
        /// Indices of salt hash iterations
        /// </summary>
        private enum Indices
        { 
            /// <summary>
            /// The values are the positions of the colon-separated parts of the stored hash.
            /// </summary>
            Iteration = 0, 
            Salt = 1, 
            Pbkdf2 = 2 
        }

    }
}
