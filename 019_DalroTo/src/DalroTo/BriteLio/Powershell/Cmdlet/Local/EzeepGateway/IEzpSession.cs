/*
 * Keeps connector session state: client id, connector API, a connector list with one selected
 * entry, a token, a login tool and a token validity check.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway;

using System.Collections.Generic;


public interface IEzpSession {
    string ClientId { get; set; }
    string ConnectorApi { get; set; }
    EzpConnector Selected { get; set; }
    EzpToken Token { get; set; }
    EzpLoginTool LoginTool { get; }
    List<EzpConnector> Connectors { get; set; }
    bool IsTokenValid();
}
