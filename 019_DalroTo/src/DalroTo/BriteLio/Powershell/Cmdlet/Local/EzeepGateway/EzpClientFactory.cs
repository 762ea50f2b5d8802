/*
 * Builds Flurl HttpClients for the gateway calls, each carrying the session's bearer token when
 * there is one. When Flurl supplies no handler, a new HttpClientHandler is created and given the
 * configured proxy.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Flurl.Http;
using Flurl.Http.Configuration;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway
{
  public class EzpClientFactory : DefaultFlurlClientFactory
  {
    public override HttpClient CreateHttpClient(HttpMessageHandler handler)
    {
      var client = base.CreateHttpClient(handler ?? CreateMessageHandler());

      // EzpSession.Instance throws until the session has been initialized. The Token getter may
      // read the token from its cache first.
      var accessToken = EzpSession.Instance.Token?.AccessToken;

      if (string.IsNullOrEmpty(accessToken))
      {
        return client;
      }

      // The header is set once, when the client is built, so a later token change does not reach a
      // client that already exists.
      client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

      return client;
    }

    private HttpMessageHandler CreateMessageHandler()
    {
      var clientHandler = new HttpClientHandler();
      CmdletUtility.SetProxy(clientHandler, null);
      return clientHandler;
    }
  }
}
