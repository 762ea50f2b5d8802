using BriteLio.Config.Data.Manager;
using BriteLio.Transport.Models.Ezeep;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// The ezeep cloud settings: its servers and client id.
    /// </summary>
    public class EzeepController : ApiControllerBase
    {
        private readonly IEzeepManager _ezeep;

        public EzeepController(IEzeepManager ezeep) => _ezeep = ezeep;

        [HttpGet]
        public EzeepConfig Config() => _ezeep.GetData();
    }
}
