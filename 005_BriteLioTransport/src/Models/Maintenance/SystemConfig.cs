using BriteLio.Common.Attribute.Validation;
using System;

namespace BriteLio.Transport.Models.Maintenance
{
    /// 
    public class SystemConfig : ModelBase
    {
        /// <summary />
        [Uri(AllowEmpty = false, Kind = System.UriKind.Absolute, Schemes = new[] { "http", "https" }, RequireHost = true)]
        public string DownloadUrl { get; set; }
    }
}
