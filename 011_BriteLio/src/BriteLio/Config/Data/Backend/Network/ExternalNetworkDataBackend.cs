/*
 * Combines the hostname, interface and resolver backends into one NetworkConfig. Loading starts
 * from the hostname result, adds the eth0 MAC, and takes IPv4 and IPv6 from the interface backend.
 * It then copies the suffix and both DNS servers from the resolver result onto that IPv4 object.
 * Saving hands the same object to all three backends in the order hostname, interfaces, resolver.
 */
using BriteLio.Common.Logging;
using BriteLio.Common.Sections;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Backend.Network
{
	public class ExternalNetworkDataBackend : DataBackendBase<NetworkConfig>, IexternalNetworkDataBackend
	{
		private readonly IHost _host;
		private readonly ILogHandler _log;
		private readonly IExternalHostnameDataBackend _hostnameDataBackend;
		private readonly IExternalInterfacesDataBackend _interfacesDataBackend;
		private readonly IExternResolveDataBackend _resolveDataBackend;

		public ExternalNetworkDataBackend(
			ILogService logService,
			IHost host,
			IExternalHostnameDataBackend hostnameDataBackend,
			IExternalInterfacesDataBackend interfacesDataBackend,
			IExternResolveDataBackend resolveDataBackend)
		{
			_log = logService.GetHandler<ExternalNetworkDataBackend>(this);
			_host = host ?? throw new ArgumentNullException(nameof(host));
			_hostnameDataBackend = hostnameDataBackend ?? throw new ArgumentNullException(nameof(hostnameDataBackend));
			_interfacesDataBackend = interfacesDataBackend ?? throw new ArgumentNullException(nameof(interfacesDataBackend));
			_resolveDataBackend = resolveDataBackend ?? throw new ArgumentNullException(nameof(resolveDataBackend));
		}

		protected override NetworkConfig GetData()
		{
			using (new LogSection(_log, nameof(GetData)))
			{
				var hostnameData = _hostnameDataBackend.LoadData();
				var interfaceData = _interfacesDataBackend.LoadData();
				var resolveData = _resolveDataBackend.LoadData();

				// Desc must already exist on the hostname result; the hostname backend's GetData
				// creates it.
				hostnameData.Desc.MAC = _host.GetEth0MAC();

				hostnameData.IpV4 = interfaceData.IpV4;
				hostnameData.IpV6 = interfaceData.IpV6;
				// These copies must come after the IpV4 assignment above, because they write into
				// the object taken from the interface data.
				hostnameData.IpV4.Suffix = resolveData.IpV4.Suffix;
				hostnameData.IpV4.DnsSrv1 = resolveData.IpV4.DnsSrv1;
				hostnameData.IpV4.DnsSrv2 = resolveData.IpV4.DnsSrv2;

				return hostnameData;
			}
		}

		protected override void SetData(NetworkConfig data)
		{
			_hostnameDataBackend.SaveData(data);
			_interfacesDataBackend.SaveData(data);
			// The resolver backend's SetData is empty, so the DNS values in data are not written
			// to its file by that method.
			_resolveDataBackend.SaveData(data);
		}
	}
}
