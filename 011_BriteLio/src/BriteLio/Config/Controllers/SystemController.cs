/*
 * Exposes device-wide operations over HTTP: exporting and importing the backup, reboot, factory
 * reset and firmware updates. Backup import, reboot and factory reset are built as commands and
 * passed to Run with the task manager. The firmware download is enqueued on the task manager
 * directly. Export, the update check and the firmware upload run within the request. Each queued
 * operation answers a TaskReference, which the client polls until the task completes or fails.
 * Both firmware paths get their HttpClient from the same proxy-aware factory, and both end by
 * handing the image bytes to the firmware update manager's Action.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BriteLio.Common.Logging;
using BriteLio.Common.Tasks;
using BriteLio.Config.Data.Backend.FindPrinter;
using BriteLio.Config.Data.Backend.Maintenance;
using BriteLio.Config.Data.Commands.System;
using BriteLio.Config.Data.Manager.AutoAddPrinter;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace BriteLio.Config.Controllers
{
    public class SystemController : ApiControllerBase
    {
        /// <summary>
        /// Background runner for the long operations. Its task ids come back to the client inside
        /// each TaskReference.
        /// </summary>
        private readonly ITaskManager _tasks;
        private readonly Hosting.IHost _host;
        private readonly IMaintenanceDataManager _maintenance;
        private readonly IBackupDataManager _backup;
        private readonly IAutoAddService _autoAdd;
        private readonly IFindExternalPrinter _findExternalPrinter;
        private readonly ILogService _log;
        private readonly IFirmwareVersionsInfo _firmwareVersions;
        private readonly IFirmwareUpdateManager _firmwareUpdate;

        public SystemController(ITaskManager tasks, Hosting.IHost host, IMaintenanceDataManager maintenance, IBackupDataManager backup,
            IAutoAddService autoAdd, IFindExternalPrinter findExternalPrinter, ILogService log, IFirmwareVersionsInfo firmwareVersions,
            IFirmwareUpdateManager firmwareUpdate)
        {
            _tasks = tasks;
            _host = host;
            _maintenance = maintenance;
            _backup = backup;
            _autoAdd = autoAdd;
            _findExternalPrinter = findExternalPrinter;
            _log = log;
            _firmwareVersions = firmwareVersions;
            _firmwareUpdate = firmwareUpdate;
        }

        /// <summary>
        /// Serializes the backup manager's current model to JSON and encodes it as UTF-8. The
        /// result is returned as a download named backup.json, which is the same shape that Import
        /// deserializes.
        /// </summary>
        [HttpGet]
        public FileResult Export() =>
            File(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_backup.GetData())), "application/json", "backup.json");

        /// <summary>
        /// Takes the multipart part "backup.json" and restores it as a task.
        /// </summary>
        [HttpPost]
        public TaskReference Import()
        {
            // The first uploaded file is used, whatever its part name. With no file, the reader
            // falls back to Stream.Null and reads an empty string.
            var part = Request.Form.Files.FirstOrDefault();
            using var reader = new StreamReader(part?.OpenReadStream() ?? Stream.Null);
            // Deserializing and validation both happen inside the request, before any import
            // command is prepared or queued.
            var backup = Validated(JsonConvert.DeserializeObject<ConfigurationBackup>(reader.ReadToEnd()));
            // Prepare receives every manager and service that the restore touches, plus the log.
            // The prepared command is then handed to Run together with the task manager.
            return Run(_tasks, BackupImportCommand.Prepare(_backup, _autoAdd, _findExternalPrinter, backup, _log));
        }

        /// <summary>
        /// Reboot is queued as a command rather than run inline, so the HTTP reply comes from Run
        /// and does not wait for the command to finish.
        /// </summary>
        [HttpPost]
        public TaskReference Reboot() => Run(_tasks, new RebootCommand(_host, _maintenance, true, false));

        [HttpPost]
        public TaskReference FactoryReset() => Run(_tasks, new FactoryResetCommand(_host, _maintenance, true, false));

        /// <summary>
        /// Fetches the versions list from the update server into the cache, then answers the newest
        /// update for this device, or nothing.
        /// </summary>
        [HttpGet]
        public async Task<FirmwareVersionEntry> GetAvailableFirmwareUpdateFresh()
        {
            // The client is disposed when the method returns. The request's abort token is passed
            // on, so the refresh is cancelled if the caller disconnects.
            using var http = _firmwareVersions.CreateHttpClientWithProxy();
            await _firmwareVersions.RefreshCacheAsync(http, HttpContext.RequestAborted);
            // The answer is read from the cache that the refresh just filled. The argument passed
            // to that read is null.
            return _firmwareVersions.ReadCachedApplicableFirmwareVersionsInfo(null);
        }

        /// <summary>
        /// Downloads the image and installs it, as a task.
        /// </summary>
        [HttpPost]
        public TaskReference DownloadFirmwareImage([FromBody] SystemConfig config)
        {
            // Only DownloadUrl is taken from the validated body, and it is captured for the queued
            // lambda.
            var url = Validated(config).DownloadUrl;
            // Unlike the Run-based endpoints, the work is enqueued here directly. The reply
            // carries a fixed one-minute TimeOut for the client's polling.
            return new TaskReference { TaskId = _tasks.Enqueue(() => DownloadAndUpdate(url)), TimeOut = TimeSpan.FromMinutes(1) };
        }

        /// <summary>
        /// Installs the image in the multipart part "Update"; a failed update is the error reply.
        /// </summary>
        [HttpPost]
        public ResultDictionary UploadFirmwareImage()
        {
            // The whole upload is buffered in memory. With no file part, the stream stays empty
            // and an empty array is passed on.
            using var image = new MemoryStream();
            Request.Form.Files.FirstOrDefault()?.CopyTo(image);
            _firmwareUpdate.Action(a => a.Data = image.ToArray());
            return new ResultDictionary();
        }

        /// <summary>
        /// Runs on the task manager, not in the request. Blocking on .Result means a failed
        /// download is thrown out of the task wrapped in an AggregateException, which is the
        /// exception type GetResult catches and reports.
        /// </summary>
        private void DownloadAndUpdate(string url)
        {
            // Uses the same proxy-aware client factory as the update check.
            using var http = _firmwareVersions.CreateHttpClientWithProxy();
            var image = http.GetByteArrayAsync(url).Result;
            _firmwareUpdate.Action(a => a.Data = image);
        }
    }
}
