/*
 * Groups the IPv4, IPv6, description and EAP settings. Each starts as a new instance and is
 * validated with AllowNull = false. ConfigurationBackup reads Eap thumbprints and relies on Eap
 * being present.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.EAP;

namespace BriteLio.Transport.Models.Network
{
    class NetworkConfig : ModelBase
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
        /// Adds no checks of its own and yields only Success, so all rules live in the child
        /// objects.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            yield return ValidationResult.Success;
        }
    }
}
