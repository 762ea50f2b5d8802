/*
 * Shows and changes the hub's security settings: the IsHidden flag and the password. Each setter
 * validates the posted data first, so a refused request changes nothing.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Authentication;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class SecurityController : ApiControllerBase
    {
        private readonly ISecurityDataManager _security;

        public SecurityController(ISecurityDataManager security) => _security = security;

        /// <summary>
        /// Only IsHidden goes out; the password hash stays on the hub.
        /// </summary>
        [HttpGet]
        public SecurityConfig GetConfig() => new SecurityConfig { IsHidden = _security.GetData().IsHidden };

        [HttpPost]
        public ResultDictionary ChangeSecurity([FromBody] ChangeSecurityData data)
        {
            Validated(data);
            // Only IsHidden is taken from the posted data; any other field it carries is ignored
            // here.
            _security.Action(a => a.Data.IsHidden = data.IsHidden);
            return new ResultDictionary();
        }

        [HttpPost]
        public ResultDictionary ChangePassword([FromBody] ChangePasswordData data)
        {
            Validated(data);
            // The password change runs inside the manager's Action and is handed that action's
            // context, rather than being a separate write.
            _security.Action(a => _security.ChangePassword(a, data));
            return new ResultDictionary();
        }
    }
}
