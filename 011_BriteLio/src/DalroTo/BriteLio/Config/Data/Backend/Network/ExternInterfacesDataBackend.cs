/*
 * Reads the host's live IP configuration and writes the Debian interfaces file for the configured
 * interface. Reads do not parse the file; they query the host for the IPv4 address, gateway and
 * IPv6 address. Writes render the config through DebianNetworkConfig into the file named in
 * settings.
 */
using System;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Controllers.Exceptions;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.File.Parser;
using DalroTo.BriteLio.Config.File.Tokens;
using DalroTo.BriteLio.Config.File.Writer;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Backend.Network
{
	public class ExternInterfacesDataBackend : FileDataBackendBase<NetworkConfig>, IExternInterfacesDataBackend
	{
		private readonly IHost _host;

		/// <summary>
		/// The base call runs before these null checks, so a null host or settings first passes
		/// null to the base and then ends in ArgumentNullException.
		/// </summary>
		public ExternInterfacesDataBackend(ILogService logservice, IHost host, ISettings settings) : base(logservice, host?.FileSystem, settings?.SysNetworkConfigPath)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			if (settings == null) throw new ArgumentNullException(nameof(settings));

			_host = host;
			Interface = settings.NetworkInterface;
		}

		/// <summary>
		/// Taken from settings but settable; SetData uses whatever value it has at call time.
		/// </summary>
		public string Interface { get; set; }

		protected override NetworkConfig GetData()
		{
			var ipV4 = _host.GetIpV4Addr();
			var ipV4Gateway = _host.GetIpV4Gateway();
			var ipV6 = _host.GetIpV6Addr();
			var net = new NetworkConfig
			{
				IpV4 = ipV4,
				IpV6 = ipV6
			};
			// GetIpV4Addr must return an object, because the gateway is attached to it after
			// construction.
			net.IpV4.Gateway = ipV4Gateway;
			return net;
		}

		protected override void SetData(NetworkConfig data)
		{
			// The EAP settings go into the same interfaces file alongside both address families.
			var interfacesWriter = new DebianNetworkConfig(Interface) { IpV4 = data.IpV4, IpV6 = data.IpV6, eapConfig = data.Eap};
			SetFileText(interfacesWriter.Write());
		}
	}
}
