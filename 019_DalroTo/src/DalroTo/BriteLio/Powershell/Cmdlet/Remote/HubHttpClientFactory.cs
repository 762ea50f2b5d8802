/*
 * Builds HttpClient and FlurlClient instances for the remote API. Each client gets a fresh
 * HttpClientHandler with a certificate validation callback and the proxy setting applied, a bearer
 * header when the session holds a token, and a single shared custom JSON serializer.
 * CreateFlurlClient creates its HttpClient through CreateClient when none is passed in.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote
{
    using Flurl.Http;
    using Flurl.Http.Configuration;
    using global::BriteLio.Powershell.Properties;
    using System.Net.Http;
    using System.Security.Cryptography.X509Certificates;

    public class HubHttpClientFactory : DefaultFlurlClientFactory, ICreateFlurlClient
    {
        /// <summary>
        /// The field is static, so every Flurl client from any factory instance uses this same
        /// serializer object.
        /// </summary>
        private static ISerializer _customSerializer = new global::BriteLio.Powershell.Cmdlet.CustomJsonSerializer(null);
        private readonly string _proxy = "none";

        public HttpMessageHandler CreateMessageHandler()
        {
            var httpClientHandler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = ServerCertificateValidationCallback
            };

            CmdletUtility.SetProxy(httpClientHandler, _proxy);

            return httpClientHandler;
        }

        public virtual HttpClient CreateClient(HttpMessageHandler handler = null)
        {
            var httpClient = new HttpClient(handler ?? CreateMessageHandler());

            // The token is read once here and fixed in the client's default headers, so a token
            // set in the session later is not picked up by this client.
            if (!string.IsNullOrWhiteSpace(PowershellSession.Instance.TokenConfig?.Token))
            {
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", PowershellSession.Instance.TokenConfig?.Token);
            }

            return httpClient;
        }

        #region << Private Functions >>

        private bool ServerCertificateValidationCallback(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (Settings.Default.ServerCertificateOption == 1)
            {
                return true;
            }

            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public IFlurlClient CreateFlurlClient(HttpClient handler = null, string url = null)
        {
            if (handler == null)
            {
                handler = CreateClient(null);
            }

            // A blank url gives a client with no base address.
            var client = string.IsNullOrWhiteSpace(url) ? new FlurlClient(handler) : new FlurlClient(handler, url);

            client.Settings.JsonSerializer = _customSerializer;

            return client;
        }

        #endregion << Private Functions >>
    }
}
