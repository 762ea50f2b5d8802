using BriteLio.Common.Tasks;
using BriteLio.Config.Data.Commands.Network;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    /// <summary>
    /// The proxy the hub reaches the cloud through; a new one is saved as a task.
    /// </summary>
    public class ProxyController : ApiControllerBase
    {
        private readonly ITaskManager _tasks;
        private readonly IProxyDataManager _proxy;

        public ProxyController(ITaskManager tasks, IProxyDataManager proxy)
        {
            _tasks = tasks;
            _proxy = proxy;
        }

        [HttpGet]
        public ProxyConfig Proxy() => _proxy.GetData();

        [HttpPost]
        public TaskReference Proxy([FromBody] ProxyConfig config) => Run(_tasks, new ProxySaveCommand(_proxy, Validated(config), false));
    }
}
