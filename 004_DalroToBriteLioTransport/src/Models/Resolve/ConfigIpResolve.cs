/*
 * Holds up to two resolver addresses. Each may be empty and is not limited to IPv4, unlike
 * ConfigIpV4.
 */
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Resolve
{
    public class ConfigIpResolve : ModelBase
    {
        [IpAddress(AllowNullOrWhitespace = true)]
        public virtual string Server1 { get; set; }

        [IpAddress(AllowNullOrWhitespace = true)]
        public virtual string Server2 { get; set; }
    }
}
