/*
 * Per-printer SNMP settings checked like the global ones but with no on switch, so the selected
 * version always needs its credentials. Its own results come first, then base validation results
 * are appended.
 */
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.SNMP
{
	public class SnmpPrinterConfig : ModelBase
	{
		public SnmpVersion        SelectedVersion                   { get; set; }
		public SnmpV1Config       V1Config                          { get; set; }
		public SnmpV3Config       V3Config                          { get; set; }

		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			// V1Config must be non-null when V1 is selected, because Community is read directly;
			// V3Config must likewise be set for V3.
			if (SelectedVersion == SnmpVersion.V1 && string.IsNullOrEmpty(V1Config.Community))
			{
				yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY", new[] { "V1Config.Community" });
			}

			if (SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.Username))
			{
				yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNAME", new[] { "V3Config.Username" });
			}

			if (SelectedVersion == SnmpVersion.V3 && string.IsNullOrEmpty(V3Config.AuthenticationPassphrase))
			{
				yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH", new[] { "V3Config.AuthenticationPassphrase" });
			}

			// Passes on whatever the base class reports after the credential checks.
			foreach( var validationResult in base.Validate( validationContext ) )
			{
				yield return validationResult;
			}
		}
	}
}
