#region Using Directives

using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.SNMP;

#endregion

namespace BriteLio.Config.Data.Backend.SNMP
{
    /// <summary>
    /// Stores SnmpAgent.json in the hub config folder. The folder path is concatenated directly, so
    /// it must end with a separator.
    /// </summary>
    public class InternalSnmpAgentBackend : JsonDataBackendBase<SnmpAgentConfig>, IInternalSnmpAgentBackend
    {
        public InternalSnmpAgentBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "SnmpAgent.json")
        {
        }
    }
}
