/*
 * Holds the global SNMP manager settings, reading them from their own internal backend and filling
 * in defaults. Saves are tied to the SNMP agent: once the new global config is written internally,
 * the external step restarts the agent daemon with the agent config taken from the agent's
 * internal backend. The global config itself is not sent to any external backend here.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using System.Collections.Generic;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;
using BriteLio.Config.Data.Backend.SNMP;
using BriteLio.Config.Hosting;

namespace BriteLio.Config.Data.Manager
{
    public class SnmpManager : DataManagerBase<SnmpGlobalConfig>, ISnmpManagerManager
    {
        private readonly IInternalSnmpManagerBackend _internBackend;
        private readonly IInternalSnmpAgentBackend _internAgentBackend;
        private readonly IExternalSnmpAgentBackend _externalAgentBackend;
        private readonly IHost _host;

        public SnmpManager(IInternalSnmpManagerBackend internBackend, IInternalSnmpAgentBackend internAgentBackend, IHost host, IExternalSnmpAgentBackend externalAgentBackend)
        {
            this._internBackend = internBackend;
            this._internAgentBackend = internAgentBackend;
            this._host = host;
            this._externalAgentBackend = externalAgentBackend;
        }

        protected override SnmpGlobalConfig GetInternalData()
        {
            // When the backend has nothing stored, an inactive config is returned that uses V1
            // with the default community and has the proxy off.
            var response = this._internBackend.LoadData();
            if (response == null)
            {
                response = new SnmpGlobalConfig
                {
                    IsActive = false,
                    SelectedVersion = SnmpVersion.V1,
                    V1Config = new SnmpV1Config { Community = "public" },
                    V3Config = new SnmpV3Config(),
                    ProxyEnabled = false
                };
            }
            else
            {
                // Unlike the agent, filling an empty config here leaves IsActive and SelectedVersion
                // unchanged.
                if (string.IsNullOrWhiteSpace(response.V1Config?.Community))
                {
                    response.V1Config = new SnmpV1Config { Community = "public" };
                }
                if (response.V3Config == null)
                {
                    response.V3Config = new SnmpV3Config();
                }
                // Guards against a stored number that is not a member of SnmpVersion, for example
                // 99 read back from storage, which then falls back to V1.
                if (!System.Enum.IsDefined(typeof(SnmpVersion), response.SelectedVersion))
                {
                    response.SelectedVersion = SnmpVersion.V1;
                }
            }
            return response;
        }

        protected override void SetExternalData(SnmpGlobalConfig newdata, SnmpGlobalConfig olddata)
        {
            // newdata is ignored; the daemon is restarted with the agent config as currently
            // stored, which is null if no agent config exists.
            var agent = this._internAgentBackend.LoadData();
            this._externalAgentBackend.TryRestartDaemon(agent);
        }

        protected override void SetInternalData(SnmpGlobalConfig newdata, SnmpGlobalConfig olddata)
        {
            this._internBackend.SaveData(newdata);
        }
    }
}
