/*
 * Two optional resolver server addresses, each blank or an IP address; virtual so a subclass can
 * change the rules.
 */
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Resolve
{
    public class ConfigIpResolve : ModelBase
    {
        [IpAddress(AllowNullOrWhitespace = true)]
        public virtual string Server1 { get; set; }

        [IpAddress(AllowNullOrWhitespace = true)]
        public virtual string Server2 { get; set; }
    }
}
