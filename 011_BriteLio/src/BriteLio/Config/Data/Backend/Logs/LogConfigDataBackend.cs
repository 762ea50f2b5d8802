/*
 * Stores LogConfig as JSON in LogConfig.json, with loading and saving inherited from the base
 * class. The name is appended directly to the folder path, so that path must end with a separator.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;

namespace BriteLio.Config.Data.Backend.Logs
{
    public class LogConfigDataBackend : JsonDataBackendBase<LogConfig>, IInternLogConfigDataBackend
    {
        public LogConfigDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) :
            base(logService, fileSystem, settings?.HubConfigFolderPath + "LogConfig.json")
        {
        }
    }
}
