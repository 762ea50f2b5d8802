/*
 * Pairs a request URI with an IHttpClientAccessor, either to perform a GET and deserialize the
 * JSON body into TResult or to hand the raw response to a callback. RequestUri must be assigned
 * before either call.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Extensions;

    public class HttpGetRequestInteractor<TResult> : IHttpRequestInteractor<TResult>
    {
        public HttpGetRequestInteractor(IHttpClientAccessor client)
        {
            Client = client;
        }

        #region << IHttpRequestInteractor implementation >>

        public Uri RequestUri { get; set; }

        public IHttpClientAccessor Client { get; }

        public async Task<TResult> RequestAsync(CancellationToken ct)
        {
            var response = await Client.GetRequestAsync(RequestUri, ct);

            // Deserialization runs inside JsonExceptionFilter.Filter, so parse failures pass
            // through that filter rather than going straight to the caller.
            return JsonExceptionFilter.Filter(() => JsonConvert.DeserializeObject<TResult>(response));
        }

        public async Task RequestCustomAsync(Action<HttpResponseMessage> handleResponse, CancellationToken ct)
        {
            await Client.GetCustomRequestAsync(RequestUri, handleResponse, ct);
        }

        #endregion << IHttpRequestInteractor implementation >>
    }
}
