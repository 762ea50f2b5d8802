/*
 * Wraps one request: a settable URI, sent through an IHttpClientAccessor, that yields a TResult
 * asynchronously.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote;

using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;


public interface IHttpRequestInteractor<TResult> {
    Uri RequestUri { get; set; }
    IHttpClientAccessor Client { get; }
    Task<TResult> RequestAsync(CancellationToken ct);
}
