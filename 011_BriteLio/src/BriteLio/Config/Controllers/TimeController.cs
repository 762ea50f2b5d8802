using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Time;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// Each setter leaves the other part out, so setting the NTP server does not set the clock and
    /// setting the clock does not rewrite the NTP config.
    /// </summary>
    public class TimeController : ApiControllerBase
    {
        private readonly ITimeDataManager _time;

        public TimeController(ITimeDataManager time) => _time = time;

        [HttpGet]
        public TimeConfig GetConfig() => _time.GetData();

        [HttpPost]
        public ResultDictionary SetTimeSys([FromBody] TimeSysConfig config)
        {
            Validated(config);
            _time.Action(a => { a.Data.Sys = config; a.Data.Ntp = null; });
            return new ResultDictionary();
        }

        [HttpPost]
        public ResultDictionary SetTimeNtp([FromBody] TimeNtpConfig config)
        {
            Validated(config);
            _time.Action(a => { a.Data.Ntp = config; a.Data.Sys = null; });
            return new ResultDictionary();
        }
    }
}
