/*
 * Holds the global SNMP settings and, while active, checks that the selected version has its
 * credentials: a community for V1, a user name and an authentication passphrase for V3. It returns
 * only its own results and does not append base validation results.
 */
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.SNMP
{
    public class SnmpGlobalConfig : ModelBase
    {
        /// <summary>
        /// Defaults to true, so a new config is checked unless it is switched off.
        /// </summary>
        public bool               IsActive                          { get; set; } = true;
        public SnmpVersion        SelectedVersion                   { get; set; }
        public SnmpV1Config       V1Config                          { get; set; }
        public SnmpV3Config       V3Config                          { get; set; }
        public bool               ProxyEnabled                      { get; set; }

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The version's config object is read without a null test, so it must be set whenever
            // that version is selected and IsActive is true.
            if (IsActive && SelectedVersion == SnmpVersion.V1 && string.IsNullOrEmpty(V1Config.Community))
            {
                yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY", new[] { "V1Config.Community" });
            }

            // V3 can yield two errors at once: an empty user name and an empty passphrase give two
            // results.
            if (IsActive && SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.Username))
            {
                yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNAME", new[] { "V3Config.Username" });
            }

            if (IsActive && SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.AuthenticationPassphrase))
            {
                yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH", new[] { "V3Config.AuthenticationPassphrase" });
            }
        }

    }
}
