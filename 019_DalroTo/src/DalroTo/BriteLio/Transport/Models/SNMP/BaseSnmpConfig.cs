/*
 * Abstract base holding V1 and V3 SNMP settings; each nested object is marked for validation and
 * has its own error key for failures.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using Common.Attribute.Validation;

	public abstract class BaseSnmpConfig : ModelBase
	{
		[ValidateObject(ErrorMessage = "ERROR_AGENT_V1_INVALID")]
		public SnmpV1Config V1Config { get; set; }

		[ValidateObject(ErrorMessage = "ERROR_AGENT_V3_INVALID")]
		public SnmpV3Config V3Config { get; set; }
	}
}
