/*
 * Holds a single IPv6 address string with no validation attached.
 */
namespace BriteLio.Transport.Models.Network
{
    public class ConfigIpV6 : ModelBase
    {
        public string Address { get; set; }
    }
}
