/*
 * Loads and stores the SNMP agent configuration through two backends. Reads come only from the
 * internal backend and are normalized, so callers never get a null config or null sub-configs.
 * Each save writes the new config to the internal backend and also passes it to the external
 * backend. TryRestartDaemon asks the external backend to restart the daemon with whatever the
 * internal backend currently holds.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using System.Collections.Generic;
using BriteLio.Config.Data.Backend.SNMP;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.SNMP.V1;
using BriteLio.Transport.Models.SNMP.V3;

namespace BriteLio.Config.Data.Manager
{
    public class SnmpAgentManager : DataManagerBase<SnmpAgentConfig>, ISnmpAgentManager
    {
        private readonly IExternalSnmpAgentBackend _externalBackend;
        private readonly IInternalSnmpAgentBackend _internalBackend;

        public SnmpAgentManager(IInternalSnmpAgentBackend internalBackend, IExternalSnmpAgentBackend externalBackend)
        {
            this._internalBackend = internalBackend;
            this._externalBackend = externalBackend;
        }

        protected override SnmpAgentConfig GetInternalData()
        {
            // A null result means nothing is stored yet, so the whole config is then built from
            // defaults with both protocol versions disabled.
            var response = this._internalBackend.LoadData();
            if (response == null)
            {
                response = new SnmpAgentConfig
                {
                    V1Enabled = false,
                    V1Config = new SnmpV1Config { Community = "public" },
                    V3Enabled = false,
                    V3Config = new SnmpV3Config()
                };
            }
            else
            {
                // An empty or missing community is replaced with the default and V1 is
                // switched off, so V1 is never enabled with no community string.
                if (string.IsNullOrWhiteSpace(response.V1Config?.Community))
                {
                    response.V1Config = new SnmpV1Config { Community = "public" };
                    response.V1Enabled = false;
                }
                // The same rule applies to V3: it is disabled whenever its configuration has
                // to be replaced.
                if (response.V3Config == null)
                {
                    response.V3Config = new SnmpV3Config();
                    response.V3Enabled = false;
                }
            }
            return response;
        }

        protected override void SetExternalData(SnmpAgentConfig newdata, SnmpAgentConfig olddata)
        {
            // Receives the full new config and never looks at olddata, so every save forwards the
            // complete state.
            this._externalBackend.SaveData(newdata);
        }

        protected override void SetInternalData(SnmpAgentConfig newdata, SnmpAgentConfig olddata)
        {
            this._internalBackend.SaveData(newdata);
        }

        public void TryRestartDaemon()
        {
            // Reads the backend directly rather than through GetInternalData, so the defaults
            // above are not applied and null is passed when nothing is stored.
            this._externalBackend.TryRestartDaemon(this._internalBackend.LoadData());
        }
    }
}
