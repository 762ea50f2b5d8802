/*
 * Serves the system status stored in Maintenance.json, with every version field replaced on each
 * read by current values. GetData loads the stored status through the base class and reads each
 * component's version file from the paths taken from settings at construction. It also takes the
 * running assembly's version and trims every value before returning the status.
 */
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using System;
using System.Reflection;

namespace DalroTo.BriteLio.Config.Data.Backend.Maintenance
{
	public class MaintenanceDataBackend : JsonDataBackendBase<SystemStatus>, IInternMaintenanceDataBackend
	{
		/// <summary>
		/// Used in place of a version when its file read yields null or the executing assembly
		/// reports no version.
		/// </summary>
		private const string NoVersion = "N/A";

		private string FirmwareVersionPath { get; set; }
		private string ThnuClntVersionPath { get; set; }
		private string PPVersionPath { get; set; }
		private string StratodeskVersionPath { get; set; }
		private string EzeepVersionPath { get; set; }
		/// <summary>
		/// Unlike the other paths, this one is public and settable; GetData reads it at call time,
		/// so a change applies to the next read.
		/// </summary>
		public string EzHubGwVersionPath { get; set; }

		public MaintenanceDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings) : base(logService,
			fileSystem, settings.HubConfigFolderPath + "Maintenance.json")
		{
			FirmwareVersionPath = settings.FirmwareVersionPath;
			ThnuClntVersionPath = settings.ThnuClntVersionPath;
			PPVersionPath = settings.PPVersionPath;
			StratodeskVersionPath = settings.StratodeskVersionPath;
			EzeepVersionPath = settings?.EzeepVersionPath;
			EzHubGwVersionPath = settings?.EzHubGwVersionPath;
		}

		protected override SystemStatus GetData()
		{
			// The stored status is the base object, so any other fields kept in Maintenance.json
			// pass through unchanged.
			var sytemStatus = base.GetData();

			// A null read becomes 'N/A', so the Trim calls below never see null and strip
			// surrounding whitespace such as a trailing newline from file contents.
			var firmware = _fs.ReadAllText(FirmwareVersionPath) ?? NoVersion;
			var frontend = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? NoVersion;
			var thnuClnt = _fs.ReadAllText(ThnuClntVersionPath) ?? NoVersion;
			var pp = _fs.ReadAllText(PPVersionPath) ?? NoVersion;
			var stratodesk = _fs.ReadAllText(StratodeskVersionPath) ?? NoVersion;
			var ezeep = _fs.ReadAllText(EzeepVersionPath) ?? NoVersion;
			var ezHubGw = _fs.ReadAllText(EzHubGwVersionPath) ?? NoVersion;

			sytemStatus.Firmware = firmware.Trim();
			sytemStatus.Frontend = frontend.Trim();
			sytemStatus.ThnuClnt = thnuClnt.Trim();
			sytemStatus.PersonalPrinting = pp.Trim();
			sytemStatus.StratodeskClient = stratodesk.Trim();
			sytemStatus.EzeepClient = ezeep.Trim();
			sytemStatus.EzHubGwClient = ezHubGw.Trim();

			return sytemStatus;
		}
	}
}
