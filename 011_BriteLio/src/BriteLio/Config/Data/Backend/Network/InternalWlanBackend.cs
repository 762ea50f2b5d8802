/*
 * Stores WlanConfig as JSON in Wlan.json inside the hub config folder; as with the network
 * backend, the folder path must end with a separator.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Network;
using BriteLio.Config.Hosting;

namespace BriteLio.Config.Data.Backend.Network
{
    public class InternalWlanBackend : JsonDataBackendBase<WlanConfig>, IInternalWlanBackend
    {
        public InternalWlanBackend(ILogService logService, IFileSystem fileSystem,
            ISettings settings)
            : base(logService, fileSystem, $"{settings.HubConfigFolderPath}Wlan.json")
        {
        }
    }
}
