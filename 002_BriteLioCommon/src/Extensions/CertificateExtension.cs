using System;
using System.Linq;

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
    }
}
