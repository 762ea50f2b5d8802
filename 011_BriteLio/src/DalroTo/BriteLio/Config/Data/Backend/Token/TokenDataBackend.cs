using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Authentication;

namespace DalroTo.BriteLio.Config.Data.Backend.Token
{
    /// <summary>
    /// Token data is stored as JSON at the path given by MibeZaTokenPath.
    /// </summary>
    public class TokenDataBackend
        : JsonDataBackendBase<TokenConfig>, ITokenDataBackend
    {
        public TokenDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) 
            : base(logService, fileSystem, settings.MibeZaTokenPath)
        { }

        /// <summary>
        /// Always true, so token saves bypass the revision check even when
        /// EnableOptimisticConcurrencyChecking is set.
        /// </summary>
        public override bool CanSave(TokenConfig data)
        {
            return true;
        }
    }
}
