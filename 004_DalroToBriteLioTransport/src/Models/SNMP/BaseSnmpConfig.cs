/*
 * Shared base for SNMP settings, holding a V1 and a V3 section that are each validated as nested
 * objects with their own error key.
 */
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.SNMP
{
    public abstract class BaseSnmpConfig : ModelBase
    {
        [ValidateObject (ErrorMessage = "ERROR_AGENT_V1_INVALID")]
        public SnmpV1Config V1Config { get; set; }

        [ValidateObject(ErrorMessage = "ERROR_AGENT_V3_INVALID")]
        public SnmpV3Config V3Config { get; set; }
    }
}
