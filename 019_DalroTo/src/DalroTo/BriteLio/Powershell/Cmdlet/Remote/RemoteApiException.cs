/*
 * Subclasses HttpRequestException, so handlers that catch HttpRequestException also catch these
 * remote API failures.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote
{
    using System;
    using System.Net.Http;

    public class RemoteApiException : HttpRequestException
    {
        public RemoteApiException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
