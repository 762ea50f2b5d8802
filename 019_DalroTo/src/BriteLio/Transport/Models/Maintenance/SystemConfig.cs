using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Holds one required download URL, which must be an absolute http or https address with a
    /// host.
    /// </summary>
    class SystemConfig : ModelBase
    {
        [Uri(AllowEmpty = false, RequireHost = true, Schemes = new[] { "http", "https" }, Kind = System.UriKind.Absolute)]
        public string DownloadUrl { get; set; }
    }
}
