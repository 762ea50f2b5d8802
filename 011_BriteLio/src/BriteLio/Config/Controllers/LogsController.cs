/*
 * Reads and replaces the log configuration through the log manager, and downloads or clears the
 * log lines through a separate backend. Download joins the lines with newlines and adds one at the
 * end, so lines "a" and "b" become "a\nb\n". Setting the config and clearing both answer with an
 * empty ResultDictionary.
 */
using System;
using System.Text;
using BriteLio.Config.Data.Backend.Logs;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models;
using BriteLio.Transport.Models.Maintenance;
using Microsoft.AspNetCore.Mvc;

namespace BriteLio.Config.Controllers
{
    public class LogsController : ApiControllerBase
    {
        private readonly ILogManager _logs;
        private readonly IExternLogLinesBackend _logLines;

        public LogsController(ILogManager logs, IExternLogLinesBackend logLines)
        {
            _logs = logs;
            _logLines = logLines;
        }

        [HttpGet]
        public LogConfig GetLogConfig() => _logs.GetData();

        [HttpPost]
        public ResultDictionary SetLogConfig([FromBody] LogConfig config)
        {
            // A refused config throws here, before the manager is called, so the stored config
            // stays as it was.
            Validated(config);
            _logs.Action(a => a.Data = config);
            return new ResultDictionary();
        }

        /// <summary>
        /// The log file (the rotated one first) as one text file.
        /// </summary>
        [HttpGet]
        public FileResult Download() =>
            File(Encoding.UTF8.GetBytes(string.Join("\n", _logLines.LoadData().Lines) + "\n"), "text/plain", "mibeza.log");

        [HttpPost]
        public ResultDictionary Delete()
        {
            _logLines.SaveData(new LogLines { Lines = Array.Empty<string>() });
            return new ResultDictionary();
        }
    }
}
