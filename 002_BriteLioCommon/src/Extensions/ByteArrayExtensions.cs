/*
 * Turns byte arrays into lowercase hexadecimal text, two characters per byte. It encodes either
 * the SHA-1 digest of the bytes or the bytes themselves.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BriteLio.Common.Extensions
{
    public static class ByteArrayExtensions
    {
        public static string HashSha1(this byte[] bytes)
        {
            using (var sha1 = new SHA1Managed())
            {
                var hash = sha1.ComputeHash(bytes);
                // A SHA-1 digest is 20 bytes, so the builder is sized for exactly 40 characters.
                var builder = new StringBuilder(hash.Length * 2);

                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        public static string ToHexString(this byte[] bytes)
        {
            // A null array counts as empty and yields an empty string.
            bytes = bytes ?? new byte[0];

            return bytes.Aggregate(new StringBuilder(bytes.Length * 2),
                                   (builder, b) => builder.AppendFormat("{0:x2}", b),
                                   builder => builder.ToString());
        }
    }
}
