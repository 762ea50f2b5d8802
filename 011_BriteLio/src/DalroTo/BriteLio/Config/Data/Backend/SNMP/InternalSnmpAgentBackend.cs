/*
 * Stores SnmpAgentConfig as JSON in SnmpAgent.json under the hub config folder. The path is
 * concatenated directly, so the folder path needs its trailing separator.
 */
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.SNMP;

namespace DalroTo.BriteLio.Config.Data.Backend.SNMP
{
    public class InternalSnmpAgentBackend : JsonDataBackendBase<SnmpAgentConfig>, IInternalSnmpAgentBackend
    {
        public InternalSnmpAgentBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "SnmpAgent.json") { }
    }
}
