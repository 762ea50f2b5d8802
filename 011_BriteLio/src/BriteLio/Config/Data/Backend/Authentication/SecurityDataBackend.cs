/*
 * Binds the authentication settings to a JSON file named Authentication.json in the hub config
 * folder. The inherited JSON backend does all reading and writing.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Authentication;

namespace BriteLio.Config.Data.Backend.Authentication
{
    /// <summary>
    /// Interacts with the json file containing the authentication data.
    /// </summary>
    public class SecurityDataBackend : JsonDataBackendBase<SecurityConfig>, IInternSecurityDataBackend
    {
        /// <summary>
        /// The path is plain string concatenation, so HubConfigFolderPath must already end with a
        /// directory separator.
        /// </summary>
        public SecurityDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "Authentication.json")
        { }
    }
}
