/*
 * Answers GET api/v1/App/GetSystemStatus with the maintenance manager's data as it stands, adding
 * no validation or change of its own.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Maintenance;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class AppController : ApiControllerBase
    {
        private readonly IMaintenanceDataManager _maintenance;

        public AppController(IMaintenanceDataManager maintenance) => _maintenance = maintenance;

        [HttpGet]
        public SystemStatus GetSystemStatus() => _maintenance.GetData();
    }
}
