/*
 * Writes an rsyslog rule file from a LogConfig and then restarts rsyslog so the rules take effect.
 * Reading is not supported, because GetData always returns null. SetData maps the verbosity to
 * levels and writes a local rule for the lpr facility. When a remote address is set, it also
 * writes a forwarding rule.
 */
using System;
using System.Text;
using DalroTo.BriteLio.Common.Extensions;
using DalroTo.BriteLio.Common.Logging;
using DalroTo.BriteLio.Config.Data.Hosting;
using DalroTo.BriteLio.Config.Hosting;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Data.Backend.Logs
{
	public class ExternSyslogBackend : FileDataBackendBase<LogConfig>, IExternSyslogBackend
	{
		private readonly IHost _host;
		private readonly string _logfile;

		public ExternSyslogBackend(ILogService logService, IHost host, ISettings settings) : base(logService,
			host?.FileSystem, settings?.SyslogConfPath)
		{
			if (host == null) throw new ArgumentNullException(nameof(host));

			_host = host;

			_logfile = settings.SyslogFilePath;
		}

		protected override LogConfig GetData()
		{
			return null;
		}

		protected override void SetData(LogConfig data)
		{
			// Verbosity at or above High picks DEBUG for the local lpr rule, and anything lower
			// picks DEFAULT. The remote level also gets INFO from DevAdmin up, so at High but
			// below DevAdmin both levels are DEBUG.
			SyslogLevel targetFacility = (int)data.Verbosity >= (int)ConfigVerbosity.High ? SyslogLevel.DEBUG : SyslogLevel.DEFAULT;

			SyslogLevel targetLevel =
				(int)data.Verbosity >= (int)ConfigVerbosity.DevAdmin ? SyslogLevel.INFO
				: (int)data.Verbosity >= (int)ConfigVerbosity.High ? SyslogLevel.DEBUG
				: SyslogLevel.DEFAULT;

			StringBuilder sb = new StringBuilder();
			
			// Produces a line such as 'lpr.DEBUG -' followed by the log file path; the leading
			// dash tells syslog not to sync the file after each write.
			sb.Append("lpr.");
			sb.Append(targetFacility);
			sb.Append(' ');
			sb.Append('-');
			sb.Append(_logfile);
			sb.AppendLine();

			
			// A non-empty address that is not an absolute URI makes the Uri constructor throw
			// before any file is written.
			var url = string.IsNullOrWhiteSpace(data.RemoteSyslogAddress)
				? null
				: new Uri(data.RemoteSyslogAddress);
			if (url != null && !string.IsNullOrWhiteSpace(url.DnsSafeHost))
			{
				sb.Append("*.");
				sb.Append(targetLevel);
				sb.Append(";auth,authpriv.none");
				sb.Append(' ');
				// A udp scheme gives a single '@' and any other scheme gives '@@'. A port of zero
				// or less, which Uri reports when no port is given for a scheme it has no default
				// for, falls back to 514.
				sb.Append(url.Scheme.ToLower() == "udp" ? "@" : "@@");
				sb.Append(url.DnsSafeHost);
				sb.Append(':');
				sb.Append(url.Port <= 0 ? 514 : url.Port);
				sb.AppendLine();
			}

			SetFileText(sb.ToString());

			_host.ServiceAction(DebianService.Names.rsyslog, DebianServiceAction.Restart);
		}
	}
}
