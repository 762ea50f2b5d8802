/*
 * Serializes Payload to compact JSON, POSTs it to RequestUri through an IHttpClientAccessor and
 * deserializes the response into TResult. A second path lets the caller supply the request content
 * instead. Both paths need RequestUri set first, and both run deserialization through
 * JsonExceptionFilter.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote
{
    using BriteLio.Powershell.Extensions;
    using Newtonsoft.Json;
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    public class HttpPostRequestInteractor<TResult, TParam> : IHttpRequestInteractor<TResult>
    {
        public HttpPostRequestInteractor(IHttpClientAccessor client)
        {
            Client = client;
        }

        #region << IHttpRequestInteractor implementation >>

        public Uri RequestUri { get; set; }

        public IHttpClientAccessor Client { get; }

        public TParam Payload { get; set; }

        public async Task<TResult> RequestAsync(CancellationToken ct)
        {
            // A null Payload serializes to the literal text null, and that text is sent as the
            // body.
            var serialized = JsonConvert.SerializeObject(Payload, Formatting.None);

            var response = await Client.PostRequestAsync(RequestUri, serialized, ct);

            return JsonExceptionFilter.Filter(() => JsonConvert.DeserializeObject<TResult>(response));
        }

        public async Task<TResult> RequestCustomAsync(Func<HttpContent> createContent, CancellationToken ct)
        {
            // Payload is ignored here; the body comes only from createContent.
            var response = await Client.PostCustomRequestAsync(RequestUri, createContent, ct);

            return JsonExceptionFilter.Filter(() => JsonConvert.DeserializeObject<TResult>(response));
        }
        #endregion << IHttpRequestInteractor implementation >>
    }
}
