using BriteLio.Common.Attribute.Validation;
using System;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Regen #2417
    /// </summary>
    /// 
    public class SystemConfig : ModelBase
    {
        /// <summary />
        [Uri(AllowEmpty = false, Kind = System.UriKind.Absolute, Schemes = new[] { "http", "https" }, RequireHost = true)]
        public string DownloadUrl { get; set; }
    }
}
