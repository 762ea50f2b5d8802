/*
 * Reads syslog lines from the current log file and its '.1' rotation. It replaces the log content
 * by rotating the files away and then feeding the new lines back through the logger command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Maintenance;

namespace DalroTo.BriteLio.Config.Data.Backend.Logs
{
	public class ExternLogLinesDataBackend : IExternLogLinesBackend
	{
		public const string LOG_TEAR_OFF = "log tear off";

		private IHost _host;

		private string _logfile;
		private readonly ISettings _settings;

		public ExternLogLinesDataBackend(IHost host, ISettings settings)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));
			_host = host;
			_logfile = settings?.SyslogFilePath;

			_settings = settings;
		}

		public LogLines LoadData()
		{
			// The '.1' file is read first, so its older rotated lines come ahead of the current
			// file's. Both reads are lazy iterators, so the files are only opened when Lines is
			// enumerated.
			var jArray = ReadFile(_logfile + ".1").Concat(ReadFile(_logfile));
			return new LogLines { Lines = jArray };
		}

		protected IEnumerable<string> ReadFile(string path)
		{
			using (TextReader rdr = _host.FileSystem.ReadText(path))
			{
				// A null reader from the file system yields no lines, so a missing file adds
				// nothing.
				if (rdr == null)
					yield break;

				string line;
				while ((line = rdr.ReadLine()) != null)
				{
					yield return line;
				}
			}
		}

		public void SaveData(LogLines data)
		{
			// The marker line is logged before rotating. The two forced rotations then move the
			// old content, marker included, past the current file and its '.1' copy, which are the
			// two files LoadData reads, provided the rotation config at that path covers this log.
			_host.Shell.RunCommand("logger", new string[] {LOG_TEAR_OFF});
			_host.Shell.RunCommand("logrotate", new string[] {"-f", _settings.LogRotateConfPath});
			_host.Shell.RunCommand("logrotate", new string[] {"-f", _settings.LogRotateConfPath});
			
			// Each line is replayed as its own logger call, so each one becomes a separate syslog
			// entry.
			foreach (var line in data.Lines)
			{
				_host.Shell.RunCommand("logger",new string[]{line});
			}
		}
	}
}
