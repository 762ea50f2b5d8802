/*
 * Reads the live hostname from the host and returns it in an otherwise empty NetworkConfig. A save
 * writes the new name to the hostname file, applies it to the running system, and then restarts
 * the cloud print path of each stored printer. For each printer that has a Fennovio cloud device
 * id, that means stopping its IPP proxy, unregistering its CUPS printer and starting the proxy
 * again.
 */
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Service;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Network;


namespace BriteLio.Config.Data.Backend.Network
{
	public class ExternalHostnameDataBackend : FileDataBackendBase<NetworkConfig>, IExternalHostnameDataBackend
	{
		private readonly IHost Host;

		private readonly IInternalPrinterBackend PrintBack;

		private readonly IFennovioShellInteractor _fennovioShell;

		public ExternalHostnameDataBackend(ILogService logService, IHost host, ISettings settings, IInternalPrinterBackend _printerBackend, IFennovioShellInteractor fennovioShellInteractor)
			: base(logService, host?.FileSystem, settings.SysHostnameConfigPath)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			
			Host = host;
			PrintBack = _printerBackend;
			_fennovioShell = fennovioShellInteractor;
		}

		protected override NetworkConfig GetData()
		{
			var hostname = Host.GetHostname();
			return new NetworkConfig
			{
				Desc = new ConfigDesc { Hostname = hostname }
			};
		}

		protected override void SetData(NetworkConfig data)
		{
			// A null or blank hostname skips the whole save, including the printer refresh.
			if (string.IsNullOrWhiteSpace(data?.Desc?.Hostname)) return;

			Host.FileSystem.WriteAllText(Path, data.Desc.Hostname);
			Host.ChangeHostname(data.Desc.Hostname);

			// If the printer backend returns null, an empty array is used and nothing is
			// restarted.
			foreach (var printer in PrintBack.LoadData()?.Printers.ToArray() ?? Array.Empty<Transport.Models.Printing.Printer>())
			{
				if (printer.FennovioCloudDeviceId.HasValue)
				{
					_fennovioShell.StopIppProxy(printer);
					_fennovioShell.UnregisterCupsPrinter(printer);
					_fennovioShell.StartIppProxy(printer);
				}
			}
		}
	}
}
