/*
 * Persists SecurityConfig as JSON through the shared JSON backend base, in a file named
 * Authentication.json that is appended directly to HubConfigFolderPath, so that setting must
 * supply any trailing separator.
 */
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Authentication;


namespace DalroTo.BriteLio.Config.Data.Backend.Authentication
{
    public class SecurityDataBackend : JsonDataBackendBase<SecurityConfig>, IInternSecurityDataBackend
    {
        public SecurityDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
             : base(logService, fileSystem, settings.HubConfigFolderPath + "Authentication.json") { }
    }
}
