/*
 * Writes proxy settings into the system environment file as http_proxy and https_proxy entries;
 * reading is not supported and returns null.
 */
#region Using Directives

using Newtonsoft.Json;
using BriteLio.Config.File.Editor;
using BriteLio.Common.Hosting;
using BriteLio.Common.Logging;
using BriteLio.Config.Hosting;
using System.Collections.Generic;
using BriteLio.Transport.Models.Network;

#endregion

namespace BriteLio.Config.Data.Backend.Proxy
{
    public class ExternalProxyDataBackend : FileDataBackendBase<ProxyConfig>, IExternalProxyDataBackend
    {
        #region Constructors

        public ExternalProxyDataBackend(ILogService logService, IFileSystem fs, ISettings settings)
            : base(logService, fs, settings.EtcEnvironment)
        {
        }

        #endregion

        #region Methods

        protected override ProxyConfig GetData()
        {
            //do nothing
            return null;
        }

        protected override void SetData(ProxyConfig data)
        {
            var proxyValue = data.IsActive ? $"http://{data.Host}:{data.Port}" : string.Empty;

            var variables = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("http_proxy", proxyValue),
                new KeyValuePair<string, string>("https_proxy", proxyValue)
            };

            // The editor starts from the file's current text, and the whole result is written
            // back.
            var environmentFileEditor = new EnvironmentFileEditor(this.GetFileText(), variables);
            this.SetFileText(environmentFileEditor.Write());
        }

        #endregion
    }
}
