/*
 * Groups the IPv4, IPv6, description and EAP sections of a network configuration. Each section is
 * created by its initializer, so a new instance starts with none of them null.
 */
using System.Collections.Generic;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.EAP;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.Network
{
    internal class NetworkConfig : ModelBase
    {
        [ValidateObject(AllowNull = false)]
        public ConfigIpV4 IpV4 { get; set; } = new ConfigIpV4();

        [ValidateObject(AllowNull = false)]
        public ConfigIpV6 IpV6 { get; set; } = new ConfigIpV6();

        [ValidateObject(AllowNull = false)]
        public ConfigDesc Desc { get; set; } = new ConfigDesc();

        [ValidateObject(AllowNull = false)]
        public EapConfig Eap { get; set; } = new EapConfig();

        /// <summary>
        /// Adds no checks of its own, and enumerating it yields a single Success entry.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            yield return ValidationResult.Success;
        }
    }
}
