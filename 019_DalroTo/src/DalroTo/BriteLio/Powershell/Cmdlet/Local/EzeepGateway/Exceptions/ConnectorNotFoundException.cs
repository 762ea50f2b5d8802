/*
 * Exception whose Message is always the same fixed text about a missing connector.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway.Exceptions
{
    using System;

    public class ConnectorNotFoundException : Exception
    {
        public override string Message =>
            "Connector not found.";
    }
}
