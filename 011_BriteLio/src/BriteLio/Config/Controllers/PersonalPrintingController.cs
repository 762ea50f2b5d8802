using System;
using BriteLio.Config.Data.Backend.PersonalPrinting;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// Personal and pull printing in its two forms: the settings form (Readers, Selected,
    /// PersonalPrinting, PullPrinting), mapped onto the follow-me config, and the follow-me config
    /// the hub service reads (SeatConfigs, ServiceConfigs). GetConfig answers both in one object;
    /// SetConfig takes either, and answers a follow-me config with what was saved.
    /// </summary>
    public class PersonalPrintingController : ApiControllerBase
    {
        private readonly IPersonalPrintingManager _followMe;
        private readonly IPersonalPrintingMappingManager _mapping;
        private readonly IExternPPServerBackend _servers;

        public PersonalPrintingController(IPersonalPrintingManager followMe, IPersonalPrintingMappingManager mapping, IExternPPServerBackend servers)
        {
            _followMe = followMe;
            _mapping = mapping;
            _servers = servers;
        }

        [HttpGet]
        public JObject GetConfig()
        {
            var config = JObject.FromObject(_followMe.GetData());
            config.Merge(JObject.FromObject(_mapping.GetData()));
            return config;
        }

        [HttpPost]
        public object SetConfig([FromBody] JObject config)
        {
            if (config.GetValue(nameof(FollowMeConfig.ServiceConfigs), StringComparison.OrdinalIgnoreCase) != null)
                return _followMe.Action(a => a.Data = Validated(config.ToObject<FollowMeConfig>()));
            var model = Validated(config.ToObject<PPRequestModel>());
            _mapping.Action(a => a.Data = model);
            return new ResultDictionary();
        }

        /// <summary>
        /// Asks each personal-printing server of the settings for its version.
        /// </summary>
        [HttpPost]
        public PPVersionResponse GetVersions([FromBody] PPRequestModel model) => _servers.RequestServersVersion(Validated(model));
    }
}
