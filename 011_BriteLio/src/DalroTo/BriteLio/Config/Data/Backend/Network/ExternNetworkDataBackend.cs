/*
 * Combines several network backends into one NetworkConfig view. Reading takes the hostname
 * backend's result and adds the eth0 MAC, the addresses from the interfaces backend and the DNS
 * settings from the resolve backend, returning that hostname object. Writing hands the same config
 * to the hostname, interfaces, DHCP, WPA and resolve backends in a fixed order. The DHCP backend
 * is only written, never read.
 */
using System;
using DalroTo.BriteLio.Common;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Backend.Network
{
	public class ExternNetworkDataBackend : DataBackendBase<NetworkConfig>, IExternNetworkDataBackend
    {
		private readonly IHost _host;
		
		private readonly IExternWPADataBackend WpaBackend;

		/// <summary>
		/// Every backend except the DHCP one is checked for null here.
		/// </summary>
		public ExternNetworkDataBackend(ILogService logService, IHost host, IExternHostnameDataBackend hostnameDataBackend, IExternInterfacesDataBackend interfacesDataBackend, IExternDhcpDataBackend dhClientDataBackend, IExternResolveDataBackend resolvedataBackend, IExternWPADataBackend wpaBackend)
        {
			if (host == null) throw new ArgumentNullException(nameof(host));
			if (hostnameDataBackend == null) throw new ArgumentNullException(nameof(hostnameDataBackend));
			if (interfacesDataBackend == null) throw new ArgumentNullException(nameof(interfacesDataBackend));
			if (resolvedataBackend == null) throw new ArgumentNullException(nameof(resolvedataBackend));
			if (wpaBackend == null) throw new ArgumentNullException(nameof(wpaBackend));

			_host = host;
			HostnameDataBackend = hostnameDataBackend;
			InterfacesDataBackend = interfacesDataBackend;
			ResolveDataBackend = resolvedataBackend;
			DhClientDataBackend = dhClientDataBackend;
			WpaBackend = wpaBackend;
		}

		private IExternHostnameDataBackend HostnameDataBackend { get; set; }
		private IExternInterfacesDataBackend InterfacesDataBackend { get; set; }
		private IExternResolveDataBackend ResolveDataBackend { get; set; }
		private IExternDhcpDataBackend DhClientDataBackend { get; set; }

		protected override NetworkConfig GetData()
        {
			var hostnameConfig = HostnameDataBackend.LoadData();
			var interfacesConfig = InterfacesDataBackend.LoadData();
			var resolveConfig = ResolveDataBackend.LoadData();

			// The hostname backend's result must have a non-null Desc; the MAC comes from the
			// host, not from any file.
			hostnameConfig.Desc.MAC = _host.GetEth0MAC();

			// The IPv4 object is shared with the interfaces result and changed below, not copied.
			hostnameConfig.IpV4 = interfacesConfig.IpV4;
			hostnameConfig.IpV6 = interfacesConfig.IpV6;
			// ExternResolveDataBackend always supplies an IpV4 object, but its name servers stay
			// null when the resolver file had no entries, and those nulls are copied here too.
			hostnameConfig.IpV4.Suffix = resolveConfig.IpV4.Suffix;
			hostnameConfig.IpV4.DnsSrv1 = resolveConfig.IpV4.DnsSrv1;
			hostnameConfig.IpV4.DnsSrv2 = resolveConfig.IpV4.DnsSrv2;

			return hostnameConfig;
		}

		protected override void SetData(NetworkConfig data)
		{
			// An exception from one backend stops the remaining writes, while files already
			// written stay as they are. Only the Eap section goes to the WPA backend.
			HostnameDataBackend.SaveData(data);
			InterfacesDataBackend.SaveData(data);
			DhClientDataBackend.SaveData(data);
			WpaBackend.SaveData(data.Eap);
			ResolveDataBackend.SaveData(data);
		}
	}
}
