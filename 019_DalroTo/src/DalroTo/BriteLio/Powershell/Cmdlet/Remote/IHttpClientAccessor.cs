/*
 * Async HTTP calls by URI, each cancellable: a GET returns a string or passes the response to a
 * callback, and a POST sends a JSON string or factory-built content and returns a string.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote;

using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;


public interface IHttpClientAccessor {
    Task<string> GetRequestAsync(Uri requestUri, CancellationToken ct);
    Task GetCustomRequestAsync(Uri requestUri, Action<HttpResponseMessage> handleResponse, CancellationToken ct);
    Task<string> PostRequestAsync(Uri requestUri, string jsonPayload, CancellationToken ct);
    Task<string> PostCustomRequestAsync(Uri requestUri, Func<HttpContent> createContent, CancellationToken ct);
}
