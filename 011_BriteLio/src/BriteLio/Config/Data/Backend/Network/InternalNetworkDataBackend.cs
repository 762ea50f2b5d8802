/*
 * Stores NetworkConfig as JSON in Network.json inside the hub config folder by handing that file
 * path to the JSON backend base class.
 */
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.Network;
using BriteLio.Config.Hosting;

namespace BriteLio.Config.Data.Backend.Network
{
    public class InternalNetworkDataBackend : JsonDataBackendBase<NetworkConfig>, IInternalNetworkDataBackend
    {
        /// <summary>
        /// The file name is appended directly to HubConfigFolderPath, so the folder path must
        /// already end with a directory separator.
        /// </summary>
        public InternalNetworkDataBackend(ILogService logService, IFileSystem fs,
            ISettings settings)
            : base(logService, fs, $"{settings.HubConfigFolderPath}Network.json")
        {
        }
    }
}
