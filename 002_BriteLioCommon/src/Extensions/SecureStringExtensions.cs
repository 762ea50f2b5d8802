/*
 * Converts between plain text and SecureString. Building one copies each character in, then seals
 * it read-only. Reading one copies it into unmanaged memory, builds a managed string from it and
 * wipes the unmanaged copy.
 */
using System.Security;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.InteropServices;

namespace BriteLio.Common.Extensions
{

    public static class SecureStringExtensions
    {

        public static SecureString ToSecureString(this IEnumerable<char> unsecure)
        {
            // The final step makes the SecureString read-only, so callers cannot append to the
            // returned value.
            return unsecure.Aggregate(new SecureString(), (s, c) => { s.AppendChar(c); return s; }, s => { s.MakeReadOnly(); return s; });
        }

        public static SecureString ToSecureString(this string unsecure)
        {
            return unsecure.ToCharArray().ToSecureString();
        }

        public static string ToUnsecureString(this SecureString secure)
        {
            if (secure == null)
                throw new ArgumentNullException("secure");

            var unmanagedString = IntPtr.Zero;
            try
            {
                // The unmanaged buffer holds the text as UTF-16, which PtrToStringUni reads back
                // into an ordinary managed string.
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secure);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // Runs even if the conversion throws, zeroing the unmanaged copy before it is
                // freed.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

    }
}
