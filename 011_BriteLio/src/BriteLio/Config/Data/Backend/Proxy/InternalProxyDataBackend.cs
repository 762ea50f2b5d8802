/*
 * Keeps the hub's own copy of the proxy settings as Proxy.json in the hub config folder using the
 * inherited JSON load and save; the folder path needs a trailing separator.
 */
#region Using Directives

using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Network;

#endregion

namespace BriteLio.Config.Data.Backend.Proxy
{
    public class InternalProxyDataBackend : JsonDataBackendBase<ProxyConfig>, IInternalProxyDataBackend
    {
        #region Constructors

        public InternalProxyDataBackend(ILogService logService, IFileSystem fileSystem, ISettings settings)
            : base(logService, fileSystem, settings.HubConfigFolderPath + "Proxy.json")
        {
        }

        #endregion
    }
}
