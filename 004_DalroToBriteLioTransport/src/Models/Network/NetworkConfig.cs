/*
 * Groups the IPv4, IPv6, description and EAP settings into one network configuration. Each part
 * starts as a new instance and is marked ValidateObject with AllowNull set to false. All real
 * checking therefore comes from the members' own attributes. The Validate override adds nothing
 * and yields only ValidationResult.Success.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.EAP;
using DalroTo.BriteLio.Transport.ValidationRules.Network;

namespace DalroTo.BriteLio.Transport.Models.Network
{
    public class NetworkConfig : ModelBase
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
        /// Yields a single Success, which is null, so this level contributes no errors.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            yield return ValidationResult.Success;
        }
    }
}
