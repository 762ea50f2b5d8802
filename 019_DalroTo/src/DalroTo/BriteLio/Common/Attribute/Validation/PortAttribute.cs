/*
 * Two range checks for ports: PortAttribute allows 1024 to 65535 and
 * ConnectionServicePortAttribute allows 1 to 65535, each with its own error key.
 */
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class PortAttribute : RangeAttribute
    {
        public PortAttribute() : base(1024, 65535)
        {
            ErrorMessage = "ERROR_PORT_INVALID";
        }
    }

    internal class ConnectionServicePortAttribute : RangeAttribute
    {
        public ConnectionServicePortAttribute() : base(1, 65535)
        {
            ErrorMessage = "ERROR_PORT_INVALID_CONNECTIONSERVICE";
        }
    }
}
