/*
 * Persists a NetworkConfig as JSON in Network.json under the hub config folder, with loading and
 * saving inherited unchanged from JsonDataBackendBase. Settings must not be null, since the folder
 * path is read from them here.
 */
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Backend.Network
{
	public class InternNetworkDataBackend : JsonDataBackendBase<NetworkConfig>, IInternNetworkDataBackend
	{
		public InternNetworkDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
			: base(logService, fileSystem, settings.HubConfigFolderPath + "Network.json")
		{
		}
	}
}
