/*
 * Holds a single download address. It must be present and must be an absolute http or https URI
 * with a host.
 */
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Maintenance
{
    public class SystemConfig : ModelBase
    {
        [Uri(AllowEmpty = false, Kind = System.UriKind.Absolute, RequireHost = true, Schemes = new[] { System.Uri.UriSchemeHttp, System.Uri.UriSchemeHttps })]
        public string DownloadUrl { get; set; }
    }
}
