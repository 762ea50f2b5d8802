/*
 * Stores the StratoConfig as JSON in Strato.json. The file name is appended directly to
 * HubConfigFolderPath, so that setting needs a trailing separator.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Strato;

namespace BriteLio.Config.Data.Backend.Strato;

public class InternStratoBackend :
    JsonDataBackendBase<StratoConfig>,
    IInternStratoBackend
{
    public InternStratoBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) : base(logService,
        fileSystem, settings.HubConfigFolderPath + "Strato.json")
    {
    }
}
