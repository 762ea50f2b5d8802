using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.SNMP
{
	public class SnmpAgentConfig : ModelBase
	{
		public bool       V1Enabled { get; set; }
		public bool       V3Enabled { get; set; }
		public SnmpV1Config V1Config { get; set; }
		public SnmpV3Config V3Config { get; set; }

		/// <summary>
		/// Each enabled version needs its credentials. A missing config object is not checked: it
		/// keeps the stored one, which the service checks in its place. Own checks come first,
		/// then the base results are appended.
		/// </summary>
		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			if (V1Enabled && V1Config != null && string.IsNullOrEmpty(V1Config.Community))
			{
				yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY", new[] { "V1Config.Community" });
			}

			if (V3Enabled && V3Config != null && string.IsNullOrEmpty(V3Config.Username))
			{
				yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNAME", new[] { "V3Config.Username" });
			}

			if (V3Enabled && V3Config != null && string.IsNullOrEmpty(V3Config.AuthenticationPassphrase))
			{
				yield return new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH", new[] { "V3Config.AuthenticationPassphrase" });
			}

			foreach( var validationResult in base.Validate( validationContext ) )
			{
				yield return validationResult;
			}
		}
	}
}
