using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Powershell.Cmdlet;
using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
  /// <summary>
  /// The cloud's connector list (Settings.EzpConnectorApi, paged): finds a hub's connector and its
  /// management url, and deletes a connector. Requests carry the session's token.
  /// </summary>
  public class EzpAdminPortal
  {
    private readonly bool _verbose;

    public EzpAdminPortal(bool verbose)
    {
      _verbose = verbose;
    }

    /// <summary>
    /// Looks in the cached connectors first and asks the cloud only when none matches.
    /// </summary>
    public async Task<EzpConnector> GetConnector(Guid id, string name, string serial, CancellationToken ct)
      => Find(EzpSession.Instance.Connectors, id, name, serial) ?? await GetFreshConnector(id, name, serial, ct);

    /// <summary>
    /// Reads every page of the connector list, caches it, and returns the connector that matches.
    /// </summary>
    public async Task<EzpConnector> GetFreshConnector(Guid id, string name, string serial, CancellationToken ct)
    {
      // A lookup before any sign-in (Remove-MibeZaClaimEzpHub -Serial) gets the token first.
      if (EzpSession.Instance.Token == null)
        EzpSession.Instance.Token = await EzpSession.Instance.LoginTool.GetToken(ct);
      var connectors = new List<EzpConnector>();
      for (var url = EzpSession.Instance.ConnectorApi; !string.IsNullOrWhiteSpace(url);)
      {
        var page = await CreateClient(url).Request().GetJsonAsync<EzpConnectorResponse>(cancellationToken: ct);
        connectors.AddRange(page.Results);
        url = page.Next;
      }

      EzpSession.Instance.Connectors = connectors;
      return Find(connectors, id, name, serial);
    }

    /// <summary>
    /// A connector read from the cache may lack its url; then it is read anew.
    /// </summary>
    public async Task<string> GetManagedUrl(EzpConnector connector, CancellationToken ct)
      => connector.ManagementUrl ?? (await GetFreshConnector(connector.Id, null, null, ct))?.ManagementUrl;

    public async Task<HttpResponseMessage> Delete(Guid id, CancellationToken ct)
    {
      var response = await CreateClient(EzpSession.Instance.ConnectorApi).Request(id + "/").DeleteAsync(cancellationToken: ct);
      return response.ResponseMessage;
    }

    /// <summary>
    /// The id decides when given, else the name, else the serial.
    /// </summary>
    private static EzpConnector Find(IEnumerable<EzpConnector> connectors, Guid id, string name, string serial)
      => connectors?.FirstOrDefault(c => id != default(Guid) ? c.Id == id : name != null ? c.Name == name : serial != null && c.Serial == serial);

    private static IFlurlClient CreateClient(string url)
      => new FlurlClient(new EzpClientFactory().CreateHttpClient(null), url) { Settings = { JsonSerializer = new CustomJsonSerializer(null) } };
  }
}
