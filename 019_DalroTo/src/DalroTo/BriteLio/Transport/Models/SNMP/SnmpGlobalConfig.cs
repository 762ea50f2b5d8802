/*
 * Global SNMP settings that are active by default and carry a proxy flag.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;

	public class SnmpGlobalConfig : BaseManagerSnmpConfig
	{
		public bool IsActive { get; set; } = true;

		public bool ProxyEnabled { get; set; }

		/// <summary>
		/// When inactive, base validation is skipped and a list holding ValidationResult.Success,
		/// which is null, is returned instead.
		/// </summary>
		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			if (!IsActive)
			{
				IEnumerable<ValidationResult> results = new List<ValidationResult> { ValidationResult.Success };
				return results;
			}
			return base.Validate(validationContext);
		}
	}
}
