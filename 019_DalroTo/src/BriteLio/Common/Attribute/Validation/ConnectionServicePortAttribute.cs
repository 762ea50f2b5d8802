/*
 * Port check that accepts integers from 1 to 65535 inclusive and reports the connection-service
 * port error key.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	internal class ConnectionServicePortAttribute : RangeAttribute
	{
		public ConnectionServicePortAttribute() : base(1, 65535)
		{
			ErrorMessage = "ERROR_PORT_INVALID_CONNECTIONSERVICE";
		}
	}
}
