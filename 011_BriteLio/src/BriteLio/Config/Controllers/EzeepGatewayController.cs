using System;
using BriteLio.Common.Tasks;
using BriteLio.Config.Data.Backend.ezeepGateway;
using BriteLio.Transport.Models.EzeepHubGateway;
using BriteLio.Transport.Models.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// Cloud management through the ezeep hub gateway client: its config file is written and the
    /// client started or stopped, as a task.
    /// </summary>
    public class EzeepGatewayController : ApiControllerBase
    {
        private readonly ITaskManager _tasks;
        private readonly IEzeepGatewayBackend _gateway;

        public EzeepGatewayController(ITaskManager tasks, IEzeepGatewayBackend gateway)
        {
            _tasks = tasks;
            _gateway = gateway;
        }

        [HttpPost]
        public TaskReference Config([FromBody] EzeepHubGatewayBase config)
        {
            Validated(config);
            return new TaskReference { TaskId = _tasks.Enqueue(() => _gateway.SaveData(config)), TimeOut = TimeSpan.FromSeconds(10) };
        }
    }
}
