/*
 * Stores the TimeConfig as JSON in Time.json. The file name is appended directly to
 * HubConfigFolderPath, so that setting needs a trailing separator.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Time;

namespace BriteLio.Config.Data.Backend.Time;

public class InternTimeDataBackend :
    JsonDataBackendBase<TimeConfig>,
    IInternTimeDataBackend
{
    public InternTimeDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) : base(logService,
        fileSystem, settings.HubConfigFolderPath + "Time.json")
    {
    }
}
