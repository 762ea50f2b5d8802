/*
 * Writes an rsyslog configuration from a LogConfig. The lpr facility is logged to the configured
 * syslog file at debug or info level, with an optional rule that forwards to a remote host.
 * rsyslog is then restarted and the call blocks until that finishes. GetData returns null, so
 * reading through this backend yields no LogConfig.
 */
using System;
using BriteLio.Config.Data.Backend;
using BriteLio.Config.Hosting;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Service;
using BriteLio.Common.Logging;

namespace BriteLio.Config.Data.Backend.Logs
{
    public class ExternSyslogBackend : FileDataBackendBase<LogConfig>, IExternSyslogBackend
    {
        private readonly IHost _host;
        private readonly string _logfile;

        public ExternSyslogBackend(ILogService logService, IHost host, ISettings settings) :
            base(logService, host?.FileSystem, settings?.SyslogConfPath)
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
            // A verbosity of Debug or higher logs at LOG_DEBUG, and anything lower at LOG_INFO.
            SyslogLevel userLogLevel = (data.Verbosity >= LogVerbosity.Debug
                        ? SyslogLevel.LOG_DEBUG
                        : SyslogLevel.LOG_INFO
                        );
            SyslogLevel remoteLogLevel = SyslogLevel.LOG_NOTICE;

            string remoteSysLogRegEx;
            if (data.RemoteSyslogAddress == null || String.IsNullOrWhiteSpace(data.RemoteSyslogAddress))
            {
                remoteSysLogRegEx = "";
            }
            else
            {
                // A bare host name without a scheme is not an absolute URI and throws
                // UriFormatException here.
                Uri uriHost = new Uri(data.RemoteSyslogAddress);

                remoteSysLogRegEx = (uriHost == null || string.IsNullOrWhiteSpace(uriHost.DnsSafeHost))
                    ? ""
                    : @"*." + remoteLogLevel + @";" +
                        @"auth,authpriv.none" + @" " +
                        (uriHost.Scheme.ToLower() == "udp" ? @"@" : @"@@") +
                            uriHost.DnsSafeHost + ":" + 
                            (uriHost.Port <= 0 ? 514 : uriHost.Port);
            }

            string syslogConf =
                @"lpr." + userLogLevel + @" " +
                @"-" + _logfile;

            syslogConf += remoteSysLogRegEx == ""
                ? Environment.NewLine
                : Environment.NewLine + remoteSysLogRegEx + Environment.NewLine;

            SetFileText(syslogConf);

            // Wait blocks until the restart task completes, so the new file is active when SetData
            // returns.
            DebianService.ServiceAction(this._host.Shell, DebianServiceName.rsyslog, DebianServiceAction.Restart).Wait();
        }
    }
}
