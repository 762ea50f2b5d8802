/*
 * Stores the TokenConfig as JSON at MibeZaTokenPath.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Authentication;

namespace BriteLio.Config.Data.Backend.Token;

public class TokenDataBackend :
    JsonDataBackendBase<TokenConfig>,
    ITokenDataBackend,
    IInternalDataBackend<TokenConfig>
{
    public TokenDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) : base(
        logService, fileSystem, settings.MibeZaTokenPath) {
    }

    /// <summary>
    /// Always returns true, so saves never fail the optimistic concurrency check, even when it is
    /// enabled.
    /// </summary>
    public override bool CanSave(TokenConfig data) => true;
}
