/*
 * Agent SNMP settings that switch V1 and V3 on separately. The constructor fills both nested
 * configs, and Validate checks only the enabled versions, returning the first failing rule on its
 * own before base validation would run.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;

	public class SnmpAgentConfig : BaseSnmpConfig
	{
		public bool V1Enabled { get; set; }
		public bool V3Enabled { get; set; }

		public SnmpAgentConfig()
		{
			V1Config = new SnmpV1Config();
			V3Config = new SnmpV3Config();
		}

		/// <summary>
		/// Checks run in order: blank V1 community, blank V3 username, blank V3 passphrase; for
		/// example, a V3 entry with username "admin" and an empty passphrase gives only the auth
		/// error. A null list passes because the null-conditional chain yields null, which is not
		/// equal to true.
		/// </summary>
		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			if (V1Enabled && V1Config?.CommunityStrings?.Where(s => string.IsNullOrWhiteSpace(s.Community)).Any() == true)
			{
				return new List<ValidationResult>
				{
					new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_COMMUNITY")
				};
			}
			if (V3Enabled && V3Config?.Configurations?.Where(s => string.IsNullOrWhiteSpace(s.Username)).Any() == true)
			{
				return new List<ValidationResult>
				{
					new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_USERNMAE")
				};
			}
			if (V3Enabled && V3Config?.Configurations?.Where(s => string.IsNullOrWhiteSpace(s.AuthenticationPassphrase)).Any() == true)
			{
				return new List<ValidationResult>
				{
					new ValidationResult("SNMP_ERROR_GLOBAL_CONFIG_EMTPY_AUTH")
				};
			}
			return base.Validate(validationContext);
		}
	}
}
