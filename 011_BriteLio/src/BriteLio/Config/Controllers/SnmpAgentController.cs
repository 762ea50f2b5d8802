using BriteLio.Config.Data.Commands.SNMP;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.SNMP;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// Each setter changes only its own version: the enabled flag always, the credentials when
    /// they are sent. The check applies to that version as it will be stored, so a version whose
    /// credentials are stored can be switched on without them. The manager then writes snmpd.conf
    /// and restarts or stops snmpd.
    /// </summary>
    public class SnmpAgentController : ApiControllerBase
    {
        private readonly ISnmpAgentManager _agent;

        public SnmpAgentController(ISnmpAgentManager agent) => _agent = agent;

        [HttpGet]
        public SnmpAgentConfig GetAgentConfig() => _agent.GetData();

        [HttpPost]
        public ResultDictionary SetV1AgentConfig([FromBody] SnmpAgentConfig config)
        {
            Validated(new SnmpAgentConfig { V1Enabled = config.V1Enabled, V1Config = config.V1Config ?? _agent.GetData().V1Config });
            new SnmpV1V2cSaveCommand(new SnmpV1V2cSaveCommand.SnmpV1SaveModel { manager = _agent, enabled = config.V1Enabled, input = config.V1Config })
                .Execute(HttpContext.RequestAborted);
            return new ResultDictionary();
        }

        [HttpPost]
        public ResultDictionary SetV3AgentConfig([FromBody] SnmpAgentConfig config)
        {
            Validated(new SnmpAgentConfig { V3Enabled = config.V3Enabled, V3Config = config.V3Config ?? _agent.GetData().V3Config });
            new SnmpAgentV3SaveCommand(new SnmpAgentV3SaveCommand.SnmpAgentV3SaveModel { manager = _agent, enabled = config.V3Enabled, input = config.V3Config })
                .Execute(HttpContext.RequestAborted);
            return new ResultDictionary();
        }
    }
}
