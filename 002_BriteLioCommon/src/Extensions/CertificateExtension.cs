using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace BriteLio.Common.Extensions
{
    public static class CertificateExtension
    {
        public static string ExtractCn(this string field)
        {
            // Expects RFC-style names split by ", ", e.g. "CN=host, O=Org" gives "host"; without a
            // CN the input comes back unchanged.
            var parameters = field?.Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            var cn = parameters?.FirstOrDefault(p => p.StartsWith("CN="));

            return !cn.IsNullOrWhitespace() ? cn.Remove(0, 3) : field;
        }

        /// <summary>
        /// The user principal name from the subject alternative name, or null.
        /// </summary>
        public static string ExtractUpn(this X509Certificate2 certificate)
        {
            var upn = certificate.GetNameInfo(X509NameType.UpnName, false);
            return string.IsNullOrWhiteSpace(upn) ? null : upn;
        }

        public static bool HasSanExtension(this X509Certificate2 certificate) =>
            certificate.Extensions.Cast<X509Extension>().Any(e => e.Oid?.Value == "2.5.29.17");

        /// <summary>
        /// The identity to log in with: a manual entry wins, then the UPN, then the subject's CN.
        /// </summary>
        public static string ExtractIdentity(this X509Certificate2 certificate, string manualIdentity) =>
            !string.IsNullOrWhiteSpace(manualIdentity)
                ? manualIdentity
                : certificate.ExtractUpn() ?? certificate.GetNameInfo(X509NameType.SimpleName, false);
    }
}
