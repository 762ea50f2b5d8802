/*
 * Sends GET and POST requests through an HttpClient assigned from outside and turns failures into
 * RemoteApiException. Each public method follows the same order. First, transport exceptions from
 * the send are wrapped with the innermost message. Next, ProcessErrorResult throws for any
 * non-success status. Only after that is the body read or the caller's handler run. Client must be
 * set before the first call; a null Client shows up as a wrapped send failure.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote
{
    using BriteLio.Powershell.Extensions;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class HttpClientAccessor : IHttpClientAccessor
    {
        #region << IHttpClientAccessor implementation >>

        public HttpClient Client { get; set; }

        public async Task<string> GetRequestAsync(Uri requestUri, CancellationToken ct)
        {
            HttpResponseMessage responseMessage;

            try
            {
                responseMessage = await Client.GetAsync(requestUri, ct);
            }
            catch (Exception ex)
            {
                // GetBaseException follows InnerException down to the deepest exception, so the
                // text names the root cause while the full chain stays attached as the inner
                // exception.
                throw new RemoteApiException($"Get request failed - {ex.GetBaseException().Message}", ex);
            }

            await ProcessErrorResult(responseMessage);

            return await responseMessage.Content.ReadAsStringAsync();
        }

        public async Task GetCustomRequestAsync(Uri requestUri, Action<HttpResponseMessage> handleResponse, CancellationToken ct)
        {
            HttpResponseMessage responseMessage;

            try
            {
                responseMessage = await Client.GetAsync(requestUri, ct);
            }
            catch (Exception ex)
            {
                throw new RemoteApiException($"Custom get request failed - {ex.GetBaseException().Message}", ex);
            }

            await ProcessErrorResult(responseMessage);

            // The handler runs only for success statuses and receives the response undisposed;
            // reading its content is up to the handler.
            handleResponse(responseMessage);
        }

        public async Task<string> PostRequestAsync(Uri requestUri, string jsonPayload, CancellationToken ct)
        {
            HttpResponseMessage responseMessage;

            // The content is built outside the try, so a null payload throws ArgumentNullException
            // directly rather than a RemoteApiException.
            var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");

            try
            {
                responseMessage = await Client.PostAsync(requestUri, content, ct);
            }
            catch (Exception ex)
            {
                throw new RemoteApiException($"Post request failed - {ex.GetBaseException().Message}", ex);
            }

            await ProcessErrorResult(responseMessage);

            return await responseMessage.Content.ReadAsStringAsync();
        }

        public async Task<string> PostCustomRequestAsync(Uri requestUri, Func<HttpContent> createContent, CancellationToken ct)
        {
            HttpResponseMessage responseMessage;

            // The factory also runs outside the try, so its exceptions propagate unwrapped.
            var content = createContent();

            try
            {
                responseMessage = await Client.PostAsync(requestUri, content: content, ct);
            }
            catch (Exception ex)
            {
                throw new RemoteApiException($"Custom post request failed - {ex.GetBaseException().Message}", ex);
            }

            await ProcessErrorResult(responseMessage);

            return await responseMessage.Content.ReadAsStringAsync();
        }
        #endregion << IHttpClientAccessor implementation >>

        #region << Protected >>

        /// <summary>
        /// Throws for any non-2xx status, with the reason phrase as the message and the response
        /// body, read as text, as an inner RemoteApiException. For example, a 404 with body
        /// {"detail":"x"} yields the message "Not Found" and the inner message {"detail":"x"}. The
        /// BadRequest branch produces the same shape.
        /// </summary>
        protected async Task ProcessErrorResult(HttpResponseMessage responseMessage)
        {
            if (!responseMessage.IsSuccessStatusCode)
            {
                if (responseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    var badRequestString = await responseMessage.Content.ReadAsStringAsync();
                    throw new RemoteApiException(responseMessage.ReasonPhrase, badRequestString != null ? new RemoteApiException(badRequestString, null) : null);
                }

                var responseString = await responseMessage.Content.ReadAsStringAsync();
                var responseException = responseString != null ? new RemoteApiException(responseString, null) : null;

                throw new RemoteApiException(responseMessage.ReasonPhrase, responseException);
            }
        }

        #endregion << Protected >>
    }
}
