/*
 * Writes the Stratodesk configuration file at the settings' Strato path and controls the
 * stratodesk service. SetData writes the file and then starts or stops the service according to
 * IsActive. Restart removes /tmp/serial before restarting, and GetData returns null.
 */
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Config.Data.Manager;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Config.File.Writer;
using DalroTo.BriteLio.Transport.Models.Strato;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Backend.Strato
{
    public class ExternStratoBackend : FileDataBackendBase<StratoConfig>, IExternStratoBackend
    {
        private readonly IHost _host;
        private readonly ISettings _settings;

        public ExternStratoBackend(
            ILogService logService,
            IFileSystem fs,
            IHost host,
            INetworkDataManager network,
            IMaintenanceDataManager maintenance,
            ISettings settings)
            : base(logService, fs, settings.StratoPath)
        {
            _host = host;
            _settings = settings;
        }

        protected override StratoConfig GetData()
        {
            return null;
        }

        protected override void SetData(StratoConfig data)
        {
            WriteStratodeskConf(data);
            // The file is written before the service action, so a start sees the new settings.
            _host.ServiceAction(
                DebianService.Names.stratodesk,
                data.IsActive ? DebianServiceAction.Start : DebianServiceAction.Stop);
        }

        public void WriteStratodeskConf(StratoConfig data)
        {
            var stratoFile = new StratoFile(data, _settings);
            // Line endings are normalised from CRLF to LF before writing, so "a\r\nb" is stored as
            // "a\nb".
            SetFileText(stratoFile.Write().Replace("\r\n", "\n"));
        }

        public void Restart(StratoConfig config)
        {
            // The file is removed before the restart, so it is gone when the service comes back
            // up.
            _fs.DeleteIfExists("/tmp/serial");
            _host.ServiceAction(DebianService.Names.stratodesk, DebianServiceAction.Restart);
        }
    }
}
