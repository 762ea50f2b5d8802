using System.Collections.Generic;
using System.Linq;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Service;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// The print client's connection service (a list of one) and its print defaults, kept in the
    /// service configuration, which writes thnuclnt.conf on each change. The connection status is
    /// read from the print client.
    /// </summary>
    public class DalroToController : ApiControllerBase
    {
        private readonly IServiceDataManager _service;

        public DalroToController(IServiceDataManager service) => _service = service;

        [HttpGet]
        public DalroToConConfig[] GetConConfig() => new[] { _service.GetData().DalroToConfig.Con };

        [HttpPost]
        public ResultDictionary SetConConfig([FromBody] List<DalroToConConfig> configs)
        {
            var config = Validated(configs.Single());
            _service.Action(a => a.Data.DalroToConfig.Con = config);
            return new ResultDictionary();
        }

        [HttpGet]
        public DalroToDefConfig GetDefConfig() => _service.GetData().DalroToConfig.Def;

        [HttpPost]
        public ResultDictionary SetDefConfig([FromBody] DalroToDefConfig config)
        {
            Validated(config);
            _service.Action(a => a.Data.DalroToConfig.Def = config);
            return new ResultDictionary();
        }
    }
}
