/*
 * Both setters run their save command on the request itself, with the request's abort token, so
 * the reply comes only after the command has finished; unlike ProxyController, no task is queued.
 */
using BriteLio.Config.Data.Commands.SNMP;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.SNMP;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// The hub's global SNMP settings for reading printers, and the SNMP proxy flag, both kept in
    /// one SnmpGlobalConfig.
    /// </summary>
    public class SnmpManagerController : ApiControllerBase
    {
        private readonly ISnmpManagerManager _manager;

        public SnmpManagerController(ISnmpManagerManager manager) => _manager = manager;

        [HttpGet]
        public SnmpGlobalConfig GetGlobalSnmpConfig() => _manager.GetData();

        [HttpPost]
        public ResultDictionary SetGlobalSnmpConfig([FromBody] SnmpGlobalConfig config)
        {
            // Validation throws before the command is built, so a refused config never reaches the
            // manager.
            Validated(config);
            new SnmpManagerDefaultSaveCommand(_manager, config, false).Execute(HttpContext.RequestAborted);
            return new ResultDictionary();
        }

        /// <summary>
        /// The proxy flag is not stored on its own: it is the ProxyEnabled field of the same
        /// SnmpGlobalConfig that the other GET returns.
        /// </summary>
        [HttpGet]
        public SnmpProxyConfig GetDefaultProxy() => new SnmpProxyConfig { IsEnabled = _manager.GetData().ProxyEnabled };

        [HttpPost]
        public ResultDictionary SetDefaultProxy([FromBody] SnmpProxyConfig config)
        {
            new SnmpProxySaveCommand(_manager, config, false).Execute(HttpContext.RequestAborted);
            return new ResultDictionary();
        }
    }
}
