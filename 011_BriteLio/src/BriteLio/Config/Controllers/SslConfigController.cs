/*
 * Serves the SSL settings read-only over GET, taken from the SslConfig part of the service data
 * that the manager returns.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Certificate;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class SslConfigController : ApiControllerBase
    {
        private readonly IServiceDataManager _service;

        public SslConfigController(IServiceDataManager service) => _service = service;

        [HttpGet]
        public SslConfig GetConfig() => _service.GetData().SslConfig;
    }
}
