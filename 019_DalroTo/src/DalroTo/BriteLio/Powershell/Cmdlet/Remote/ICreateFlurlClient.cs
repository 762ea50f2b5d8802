/*
 * Builds a Flurl client from an existing HttpClient and a URL.
 */
namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote;

using System.Net.Http;
using Flurl.Http;


public interface ICreateFlurlClient {
    IFlurlClient CreateFlurlClient(HttpClient client, string url);
}
