/*
 * Accepts port values from 1 through IPEndPoint.MaxPort (65535), failing with a fixed error key
 * otherwise.
 */
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace BriteLio.Common.Attribute.Validation;

public class ConnectionServicePortAttribute : RangeAttribute
{
    public ConnectionServicePortAttribute() : base(1, IPEndPoint.MaxPort)
    {
        ErrorMessage = "ERROR_PORT_INVALID_CONNECTIONSERVICE";
    }
}
