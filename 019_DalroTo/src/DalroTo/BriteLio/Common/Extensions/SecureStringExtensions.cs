/*
 * Converts characters into a read-only SecureString, and back into an ordinary string by copying
 * through an unmanaged buffer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

namespace DalroTo.BriteLio.Common.Extensions
{
    internal static class SecureStringExtensions
    {
        public static SecureString ToSecureString(this IEnumerable<char> unsecure)
        {
            // Each character is appended to one SecureString seed. The final step makes it
            // read-only, so callers cannot append to or change the result.
            return unsecure.Aggregate(new SecureString(),
                                      (s, c) =>
                                      {
                                          s.AppendChar(c);
                                          return s;
                                      },
                                      s =>
                                      {
                                          s.MakeReadOnly();
                                          return s;
                                      });
        }

        public static SecureString ToSecureString(this string unsecure)
        {
            // A null string throws NullReferenceException from ToCharArray.
            return unsecure.ToCharArray().ToSecureString();
        }

        public static string ToUnsecureString(this SecureString secure)
        {
            if (secure == null)
            {
                throw new System.ArgumentNullException("secure");
            }

            var unmanagedString = System.IntPtr.Zero;

            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secure);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // The finally block zeroes the unmanaged copy before freeing it, even when
                // PtrToStringUni throws. The returned managed string itself is not cleared.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
