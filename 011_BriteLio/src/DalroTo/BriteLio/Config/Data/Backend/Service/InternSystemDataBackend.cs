/*
 * Stores SystemConfig as JSON in System.json under the hub config folder. On load, a blank
 * DownloadUrl is filled with the firmware update default taken from settings.
 */
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Transport.Models.General;

namespace DalroTo.BriteLio.Config.Data.Backend.Service
{
    public class InternSystemDataBackend : JsonDataBackendBase<SystemConfig>, IInternSystemDataBackend
    {
        private string _firmwareUpdateDefaultUri;

        public InternSystemDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings?.HubConfigFolderPath + "System.json")
        {
            _firmwareUpdateDefaultUri = settings.FirmwareUpdateDefaultUri;
        }

        protected override SystemConfig GetData()
        {
            var sys = base.GetData();
            // An empty or whitespace-only URL is replaced only in the returned object. The stored
            // file keeps its blank value until the config is saved again.
            if (string.IsNullOrWhiteSpace(sys.DownloadUrl))
                sys.DownloadUrl = _firmwareUpdateDefaultUri;

            return sys;
        }
    }
}
