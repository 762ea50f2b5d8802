using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Resolve
{
    /// <updated>5.11.2018</updated>
    internal class ConfigIpResolve : ModelBase
    {
        /// <updated>5.11.2018</updated>
        [IpAddress(AllowNullOrWhitespace = true)]
        public virtual string Server1 { get; set; }

        /// <updated>5.11.2018</updated>
        [IpAddress(AllowNullOrWhitespace = true)]
        public virtual string Server2 { get; set; }
    }
}
