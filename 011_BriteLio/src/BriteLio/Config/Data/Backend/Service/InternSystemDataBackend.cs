/*
 * Stores system settings as System.json in the hub config folder and, on every read, fills a blank
 * download URL with the firmware update default from settings.
 */
#region Using Directives

using BriteLio.Common;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;

#endregion

namespace BriteLio.Config.Data.Backend.Service
{
    public class InternSystemDataBackend : JsonDataBackendBase<SystemConfig>, IInternSystemDataBackend
    {
        #region Constructors

        public InternSystemDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings?.HubConfigFolderPath + "System.json")
        {
            this._firmwareUpdateDefaultUri = settings.FirmwareUpdateDefaultUri;
        }

        #endregion

        #region Methods

        protected override SystemConfig GetData()
        {
            SystemConfig backend = base.GetData();

            // Null, empty and whitespace-only URLs all count as blank. The default is set only on
            // the loaded object and nothing is written here, so the file itself keeps the blank
            // value.
            if (string.IsNullOrWhiteSpace(backend.DownloadUrl))
            {
                backend.DownloadUrl = this._firmwareUpdateDefaultUri;
            }

            return backend;
        }

        #endregion

        #region Private Fields

        private string _firmwareUpdateDefaultUri;

        #endregion
    }
}
