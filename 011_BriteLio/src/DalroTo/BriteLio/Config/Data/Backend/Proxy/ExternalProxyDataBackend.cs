/*
 * Writes proxy settings into an environment file. GetData returns null, and SetData turns a
 * ProxyConfig into http_proxy and https_proxy entries that EnvironmentFileEditor merges into the
 * file's current text.
 */
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Common.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using System.Collections.Generic;
using DalroTo.BriteLio.Config.File.Editor;
using DalroTo.BriteLio.Transport.Models.Network;

namespace DalroTo.BriteLio.Config.Data.Backend.Proxy
{
    public class ExternalProxyDataBackend : FileDataBackendBase<ProxyConfig>, IExternalProxyDataBackend
    {
        public ExternalProxyDataBackend(ILogService logService, IFileSystem fs, ISettings settings)
            : base(logService, fs, settings.EtcEnvironment) { }

        protected override ProxyConfig GetData()
        {
          return null;
        }

        protected override void SetData(ProxyConfig data)
        {
            var env = data.IsActive ? $"http://{data.Host}:{data.Port}" : string.Empty;
            var envContent = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("http_proxy", env),
                new KeyValuePair<string, string>("https_proxy", env),
            };
            var envFile = new EnvironmentFileEditor(GetFileText(), envContent);
            SetFileText(envFile.Write());
        }
    }
}
