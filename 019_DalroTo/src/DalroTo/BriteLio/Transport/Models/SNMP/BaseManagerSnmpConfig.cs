/*
 * Adds a selected SNMP version to the shared SNMP settings and checks only the entries of that
 * version before deferring to the base validation.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DalroTo.BriteLio.Transport.ValidationRules.SNMP;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public class BaseManagerSnmpConfig : BaseSnmpConfig
    {
        public SnmpVersion SelectedVersion { get; set; }


        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {

            // Any blank or whitespace community under V1 returns this single error and skips base
            // validation; a null V1Config or list counts as having no blank entry.
            if (SnmpVersion.V1 == SelectedVersion && V1Config?.CommunityStrings?.Where(s => string.IsNullOrWhiteSpace(s.Community)).Any()==true)
            {
                return new List<ValidationResult>() {
                    new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY")
                };
            }


            if (SnmpVersion.V3 == SelectedVersion && V3Config?.Configurations?.Where(s => string.IsNullOrWhiteSpace(s.Username)).Any() == true)
            {
                return new List<ValidationResult>() {
                    new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNMAE")
                };
            }

            return base.Validate(validationContext);
        }
    }
}
