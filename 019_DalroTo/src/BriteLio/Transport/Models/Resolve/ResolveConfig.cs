using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Resolve
{
    /// <updated>5.11.2018</updated>
    internal class ResolveConfig : ModelBase
    {
        /// <summary>Sollen die Einstellungen für Namensauflösung aktiv sein </summary>
        /// <updated>5.11.2018</updated>
        public bool Active { get; set; }

        /// <summary>Suffix einer lokalen Domain </summary>
        /// <updated>5.11.2018</updated>
        [HostName(Types = new[]
        {
            System.UriHostNameType.Dns
        }, AllowNullOrWhitespace = true)]
        public string Suffix { get; set; }

        /// <updated>5.11.2018</updated>
        [ValidateObject]
        public ConfigIpResolve IpV4Resolve { get; set; } = new ConfigIpResolve();
    }
}
