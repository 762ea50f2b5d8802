/*
 * Host operations behind one interface: file system and shell access, hostname, MAC and IP
 * queries, printer and USB device discovery, and system actions such as reboot, setting the time,
 * firmware update and factory reset.
 */
using System.Collections.Generic;
using BriteLio.Common.Hosting;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.Strato;
using static BriteLio.Config.Hosting.Host;

namespace BriteLio.Config.Hosting
{
	public interface IHost
	{
		IFileSystem FileSystem { get; }
		IShell Shell { get; }
		void ChangeHostname(string newHostname);
		string GetHostname();
		string GetEth0MAC();
		ConfigIpV4 GetIpV4Addr();
		string GetIpV4Gateway();
		ConfigIpV6 GetIpV6Addr();
		string GetIpV6Gateway();
		string GetEnvironmentHttpProxy();
		string GetBonjourPrinters();
	    string GetManufacturerFromAttributeDump(string dump);
	    string GetModelFromAttributeDump(string dump);
        string GetDevicePropertiesByName(string deviceName);
		string GetDevicePropertiesByPath(string path);
	    IEnumerable<string> GetPrinterDevicesOld();
	    IEnumerable<string> GetPrinterDevicesNew();
	    string GetRealPath(string path);
		void Reboot();
		void SetTime(System.DateTime dateTime);
		void UpdateFirmware(string imagePath);
		void FactoryReset();
		void RestartStratodeskService();
		/// <summary>
		/// The ints returned by ExtractUsbDeviceId match the devIds taken by ExtractUsbInfo, so the
		/// two calls can be chained: vendors to ids, then ids to info.
		/// </summary>
		IEnumerable<USbInfo> ExtractUsbInfo(IEnumerable<int> devIds);
		IEnumerable<int> ExtractUsbDeviceId(string[] vendors);
		/// <summary>
		/// Combines three inputs, the config, the network config and the system status, into a
		/// single bool result.
		/// </summary>
		bool CheckStratodesk(StratoConfig config, NetworkConfig ipConfig, SystemStatus status);
		void AcknowledgeStratodesk(int ack);
		bool IsPortAvailable(string ip, int port);
		bool NginxConfigCheck();
        string GetIeeeFromUsbPrinter(string devpath);
	}
}
