/*
 * Stores the log configuration as JSON in LogConfig.json under the hub config folder. With null
 * settings, the path becomes just 'LogConfig.json', since null concatenates as an empty string.
 */
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Backend.Maintenance;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Config.Data.Backend.Logs
{
	public class LogConfigDataBackend : JsonDataBackendBase<LogConfig>, IInternLogConfigDataBackend
    {
		public LogConfigDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) : base(logService, fileSystem, settings?.HubConfigFolderPath + "LogConfig.json")
		{		
		}
    }
}
