/*
 * Holds the Def and Con service configurations and a syslog level. Each has its own error key when
 * its nested validation fails. Validate adds one cross-field rule on the two ports.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class DalroToConfig : ModelBase
    {
        [ValidateObject(ErrorMessage = "ERROR_DALROTO_DEF_CONFIG_INVALID")]
        public DalroToDefConfig Def { get; set; } = new DalroToDefConfig();

        [ValidateObject(ErrorMessage = "ERROR_DALROTO_CON_CONFIG_INVALID")]
        public DalroToConConfig Con { get; set; } = new DalroToConConfig();

        [ValidateObject(ErrorMessage = "ERROR_DALROTO_LOG_CONFIG_INVALID")]
        public SyslogLevel LogLevel { get; set; }

        /// <summary>
        /// Reports a conflict only when Con exists and is active, Def exists, and both use the same
        /// port. For example, with Def.Port 9100 and an active Con on port 9100, it yields
        /// ERROR_DALROTO_PORT_CONFLICT for "Def.Port" and "Con.Port". An inactive Con never
        /// conflicts.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (Con != null
                && Con.IsActive
                && Def != null
                && Def.Port == Con.Port)
            {
                string[] memberNames = new[]
                {
                    $"{nameof(Def)}.{nameof(Def.Port)}",
                    $"{nameof(Con)}.{nameof(Con.Port)}"
                };

                yield return new ValidationResult("ERROR_DALROTO_PORT_CONFLICT", memberNames);
            }
        }
    }
}
