/*
 * Defines the token flow. GetLinkAndToken gets a link and code for a client id, and PollToken
 * takes that response to poll for a token. A later refresh uses a certificate and a registration
 * result.
 */
using BriteLio.Fennovio.Lib.Model;
using System.Threading;
using System.Threading.Tasks;

namespace BriteLio.Config.Data.Backend.Fennovio
{
    public interface IFennovioTokenBackend
    {
        Task<LinkAndCodeResponse> GetLinkAndToken(string clientid, CancellationToken ct);
        Task<FennovioTokenResponse> PollToken(LinkAndCodeResponse linkAndCode, string clientId);
        Task<string> RefreshToken(string clientId, CertificateInfo cert, RegistrationSuccess success);
    }
}
