/*
 * Global SNMP manager settings with active and proxy switches; while inactive, none of the version
 * checks run.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class SnmpGlobalConfig : BaseManagerSnmpConfig
    {
        public bool IsActive { get; set; } = true;

        public bool ProxyEnabled { get; set; }

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Inactive settings report only Success, so blank communities or usernames are
            // accepted.
            if (!IsActive)
            {
                var result = new List<ValidationResult> { ValidationResult.Success };
                return result;
            }

            return base.Validate(validationContext);
        }
    }
}
