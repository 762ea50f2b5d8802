/*
 * Builds the maintenance system status by loading Maintenance.json from the hub config folder and
 * then overwriting its version fields on each read. Component versions come from version files
 * named in settings, the frontend version from the running assembly, and the two theme flags from
 * Global.THEME.
 */
using BriteLio.Common;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;
using System.Reflection;

namespace BriteLio.Config.Data.Backend.Maintenance
{
    public class MaintenanceDataBackend : JsonDataBackendBase<SystemStatus>, IInternMaintenanceDataBackend
    {
        /// <summary>
        /// Marker for an unknown version; CalcFirmwareVersion in FirmwareVersionsInfo treats this
        /// exact value as no firmware version.
        /// </summary>
        private const string NoVersion = "N/A";

        private string FirmwareVersionPath { get; }
        private string ThnuClntVersionPath { get; }
        private string PPVersionPath { get; }
        private string StratodeskVersionPath { get; }

        private string EzeepVersionPath { get; set; }

        public string EzHubGwVersionPath { get; set; }

        public MaintenanceDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, $"{settings.HubConfigFolderPath}Maintenance.json")
        {
            FirmwareVersionPath = settings.FirmwareVersionPath;
            ThnuClntVersionPath = settings.ThnuClntVersionPath;
            PPVersionPath = settings.PPVersionPath;
            StratodeskVersionPath = settings.StratodeskVersionPath;
            EzeepVersionPath = settings?.EzeepVersionPath;
            EzHubGwVersionPath = settings?.EzHubGwVersionPath;
        }

        /// <summary>
        /// The fields set here always replace what the JSON file held, so those stored values never
        /// reach callers.
        /// </summary>
        protected override SystemStatus GetData()
        {
            SystemStatus status = base.GetData();

            status.Firmware = ReadVersion(FirmwareVersionPath);
            status.Frontend = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? NoVersion;
            status.ThnuClnt = ReadVersion(ThnuClntVersionPath);
            status.PersonalPrinting = ReadVersion(PPVersionPath);
            status.StratodeskClient = ReadVersion(StratodeskVersionPath);
            status.EzeepClient = ReadVersion(EzeepVersionPath);
            status.EzHubGwClient = ReadVersion(EzHubGwVersionPath);

            status.IsEzeep = Global.THEME == Theme.Ezeep;
            status.IsFennovio = Global.THEME == Theme.Fennovio;

            return status;
        }

        /// <summary>
        /// A missing file or one that holds only whitespace yields "N/A"; otherwise the trimmed
        /// text is returned, so a file containing "2.1.0\n" gives "2.1.0".
        /// </summary>
        private string ReadVersion(string path)
        {
            if (!_fs.FileExists(path))
            {
                return NoVersion;
            }
            string ver = _fs.ReadAllText(path).Trim();

            if (!string.IsNullOrWhiteSpace(ver))
            {
                return ver;
            }

            return NoVersion;
        }
    }
}
