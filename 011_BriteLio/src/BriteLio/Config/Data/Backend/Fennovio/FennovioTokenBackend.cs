/*
 * Passes token requests to the Fennovio calls: device login through a link and code, polling for
 * the user token, and a device token based on a finished registration.
 */
using System.Threading;
using System.Threading.Tasks;
using BriteLio.Config.Hosting;
using BriteLio.Fennovio.Lib.Calls;
using BriteLio.Fennovio.Lib.Model;

namespace BriteLio.Config.Data.Backend.Fennovio;

public class FennovioTokenBackend : IFennovioTokenBackend
{
    /// <summary>
    /// Both call objects are created once in the constructor and reused for every request.
    /// </summary>
    private AuthorizeCall _authorizeCall;
    private RegisterCall _registerCall;

    public FennovioTokenBackend()
    {
        _authorizeCall = new AuthorizeCall();
        _registerCall = new RegisterCall();
    }

    public async Task<LinkAndCodeResponse> GetLinkAndToken(string clientId, CancellationToken ct)
    {
        return await _authorizeCall.GetLinkAndCode(clientId, ct);
    }

    public async Task<FennovioTokenResponse> PollToken(LinkAndCodeResponse linkAndCode, string clientId)
    {
        // The standard OAuth device-code grant type. Polling uses the device code from the earlier
        // GetLinkAndToken result.
        return await _authorizeCall.PollToken(clientId, linkAndCode.DeviceCode,
            "urn:ietf:params:oauth:grant-type:device_code");
    }

    public async Task<string> RefreshToken(string clientId, CertificateInfo cert, RegistrationSuccess success)
    {
        // Uses the certificate and approved registration saved by the register backend, and
        // returns only the access token.
        var regResponse = await _registerCall.GetDeviceToken(success, clientId, cert);
        return regResponse.AccessToken;
    }
}
