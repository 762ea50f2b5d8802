/*
 * Adds a selected SNMP version to the shared V1 and V3 settings and checks only the entries of
 * that version. It returns the first problem found and otherwise falls back to the base check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class BaseManagerSnmpConfig : BaseSnmpConfig
    {
        public SnmpVersion SelectedVersion { get; set; }

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The == true turns a null config or list into no error. One blank community, for
            // example among three, gives just this single result.
            if (SnmpVersion.V1.Equals(SelectedVersion) && (V1Config?.CommunityStrings?.Where(s => string.IsNullOrWhiteSpace(s.Community)).Any()) == true)
            {
                return new List<ValidationResult> { new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY") };
            }

            if (SnmpVersion.V3.Equals(SelectedVersion) && (V3Config?.Configurations?.Where(s => string.IsNullOrWhiteSpace(s.Username)).Any()) == true)
            {
                return new List<ValidationResult> { new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNMAE") };
            }

            return base.Validate(validationContext);
        }
    }
}
