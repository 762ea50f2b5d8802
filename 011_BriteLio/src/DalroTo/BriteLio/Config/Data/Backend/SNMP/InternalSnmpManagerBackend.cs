/*
 * Stores SnmpGlobalConfig as JSON in SnmpManagerConfig.json under the hub config folder. The path
 * is concatenated directly, so the folder path needs its trailing separator.
 */
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Hosting;

namespace DalroTo.BriteLio.Config.Data.Backend.SNMP
{
    public class InternalSnmpManagerBackend : JsonDataBackendBase<SnmpGlobalConfig>, IInternalSnmpManagerBackend
    {
        public InternalSnmpManagerBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "SnmpManagerConfig.json") { }
    }
}
