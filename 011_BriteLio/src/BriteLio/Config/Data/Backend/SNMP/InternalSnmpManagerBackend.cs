#region Using Directives

using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.SNMP;

#endregion

namespace BriteLio.Config.Data.Backend.SNMP
{
    /// <summary>
    /// Stores SnmpManagerConfig.json in the hub config folder. The folder path is concatenated
    /// directly, so it needs a trailing separator.
    /// </summary>
    public class InternalSnmpManagerBackend : JsonDataBackendBase<SnmpGlobalConfig>, IInternalSnmpManagerBackend
    {
        public InternalSnmpManagerBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "SnmpManagerConfig.json")
        {
        }
    }
}
