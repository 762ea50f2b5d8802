/*
 * Keeps time settings as JSON in Time.json below HubConfigFolderPath, apart from the ntp files
 * read by ExternTimeDataBackend; all behavior comes from JsonDataBackendBase.
 */
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Time;

namespace DalroTo.BriteLio.Config.Data.Backend.Time
{
    public class InternTimeDataBackend
        : JsonDataBackendBase<TimeConfig>, IInternTimeDataBackend
    {
        public InternTimeDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) 
            : base(logService, fileSystem, settings.HubConfigFolderPath + "Time.json")
        { }
    }
}
