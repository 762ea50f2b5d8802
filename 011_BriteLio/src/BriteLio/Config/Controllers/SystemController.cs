using System.IO;
using System.Linq;
using System.Text;
using BriteLio.Common.Logging;
using BriteLio.Common.Tasks;
using BriteLio.Config.Data.Backend.FindPrinter;
using BriteLio.Config.Data.Commands.System;
using BriteLio.Config.Data.Manager.AutoAddPrinter;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace BriteLio.Config.Controllers
{
    public class SystemController : ApiControllerBase
    {
        private readonly ITaskManager _tasks;
        private readonly Hosting.IHost _host;
        private readonly IMaintenanceDataManager _maintenance;
        private readonly IBackupDataManager _backup;
        private readonly IAutoAddService _autoAdd;
        private readonly IFindExternalPrinter _findExternalPrinter;
        private readonly ILogService _log;

        public SystemController(ITaskManager tasks, Hosting.IHost host, IMaintenanceDataManager maintenance, IBackupDataManager backup,
            IAutoAddService autoAdd, IFindExternalPrinter findExternalPrinter, ILogService log)
        {
            _tasks = tasks;
            _host = host;
            _maintenance = maintenance;
            _backup = backup;
            _autoAdd = autoAdd;
            _findExternalPrinter = findExternalPrinter;
            _log = log;
        }

        [HttpGet]
        public FileResult Export() =>
            File(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_backup.GetData())), "application/json", "backup.json");

        /// <summary>
        /// Takes the multipart part "backup.json" and restores it as a task.
        /// </summary>
        [HttpPost]
        public TaskReference Import()
        {
            var part = Request.Form.Files.FirstOrDefault();
            using var reader = new StreamReader(part?.OpenReadStream() ?? Stream.Null);
            var backup = Validated(JsonConvert.DeserializeObject<ConfigurationBackup>(reader.ReadToEnd()));
            return Run(_tasks, BackupImportCommand.Prepare(_backup, _autoAdd, _findExternalPrinter, backup, _log));
        }

        [HttpPost]
        public TaskReference Reboot() => Run(_tasks, new RebootCommand(_host, _maintenance, true, false));

        [HttpPost]
        public TaskReference FactoryReset() => Run(_tasks, new FactoryResetCommand(_host, _maintenance, true, false));
    }
}
