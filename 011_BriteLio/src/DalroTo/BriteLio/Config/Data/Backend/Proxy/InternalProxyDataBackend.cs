/*
 * Stores ProxyConfig as JSON in Proxy.json under the hub config folder. The path is built by plain
 * string concatenation, so HubConfigFolderPath must end with a separator.
 */
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Backend.Proxy
{
    public class InternalProxyDataBackend : JsonDataBackendBase<ProxyConfig>, IInternalProxyDataBackend
    {
        public InternalProxyDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "Proxy.json") { }
    }
}
