/*
 * SNMP agent settings with separate switches for V1 and V3. Validate checks only the enabled
 * versions, in this order: blank communities, blank V3 usernames, then blank V3 authentication
 * passphrases. It returns just the first error found.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class SnmpAgentConfig : BaseSnmpConfig
    {
        public bool V1Enabled { get; set; }
        public bool V3Enabled { get; set; }

        /// <summary>
        /// Both sections exist from the start, but their lists stay null, so a fresh instance
        /// passes Validate.
        /// </summary>
        public SnmpAgentConfig()
        {
            base.V1Config = new SnmpV1Config();
            base.V3Config = new SnmpV3Config();
        }

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (V1Enabled && (V1Config?.CommunityStrings?.Where(s => string.IsNullOrWhiteSpace(s.Community)).Any()) == true)
            {
                return new List<ValidationResult> { new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY") };
            }

            if (V3Enabled && (V3Config?.Configurations?.Where(s => string.IsNullOrWhiteSpace(s.Username)).Any()) == true)
            {
                return new List<ValidationResult> { new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNMAE") };
            }

            // Reached only when every V3 username is filled in, because the username check returns
            // first.
            if (V3Enabled && (V3Config?.Configurations?.Where(s => string.IsNullOrWhiteSpace(s.AuthenticationPassphrase)).Any()) == true)
            {
                return new List<ValidationResult> { new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH") };
            }

            return base.Validate(validationContext);
        }
    }
}
