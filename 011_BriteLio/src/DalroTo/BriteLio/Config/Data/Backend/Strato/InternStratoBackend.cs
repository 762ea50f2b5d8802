/*
 * Stores StratoConfig as JSON in Strato.json under the hub config folder. The path is concatenated
 * directly, so the folder path needs its trailing separator.
 */
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Strato;

namespace DalroTo.BriteLio.Config.Data.Backend.Strato
{
    public class InternStratoBackend : JsonDataBackendBase<StratoConfig>, IInternStratoBackend
    {
        public InternStratoBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "Strato.json") { }
    }
}
