/*
 * Holds the IPv6 address as an unvalidated string.
 */
using Newtonsoft.Json;

namespace DalroTo.BriteLio.Transport.Models.Network
{
    public class ConfigIpV6 : ModelBase
    {
        public string Address { get; set; }
    }
}
