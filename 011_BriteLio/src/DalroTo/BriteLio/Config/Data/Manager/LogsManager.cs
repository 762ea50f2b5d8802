/*
 * Manages log settings. It stores them through an internal backend. When they are applied outward,
 * it writes them to the syslog backend and then sets the service config's log level from
 * Verbosity. The constructor throws ArgumentNullException for any null dependency.
 */
using System;
using DalroTo.BriteLio.Config.Data.Backend.Logs;
using DalroTo.BriteLio.Transport.Models.Maintenance;
using DalroTo.BriteLio.Transport.Models.Service;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    public class LogsManager : DataManagerBase<LogConfig>, ILogManager
    {
        private readonly IInternLogConfigDataBackend _logBackend;
        private readonly IServiceDataManager _serviceDataManager;
        private readonly IExternSyslogBackend _externSyslogBackend;

        public LogsManager(IInternLogConfigDataBackend logBackend, IServiceDataManager serviceDataManager, IExternSyslogBackend externSyslogBackend)
        {
            if (logBackend == null)
            {
                throw new ArgumentNullException(nameof(logBackend));
            }

            if (serviceDataManager == null)
            {
                throw new ArgumentNullException(nameof(serviceDataManager));
            }

            if (externSyslogBackend == null)
            {
                throw new ArgumentNullException(nameof(externSyslogBackend));
            }

            _logBackend = logBackend;
            _serviceDataManager = serviceDataManager;
            _externSyslogBackend = externSyslogBackend;
        }

        protected override LogConfig GetInternData()
        {
            return _logBackend.LoadData();
        }

        protected override void SetInternData(LogConfig newdata, LogConfig olddata)
        {
            _logBackend.SaveData(newdata);
        }
        protected override void SetExternData(LogConfig newdata, LogConfig olddata)
        {
            // The syslog backend is written before the service log level is changed.
            _externSyslogBackend.SaveData(newdata);
            _serviceDataManager.Action(a =>
            {
                // The mapping goes by threshold. Verbosity at or above Trace gives Trace, at or
                // above Debug gives Debug, and anything lower gives Info.
                a.Data.DalroToConfig.LogLevel = (newdata.Verbosity >= LogConfig.LogEntries.Trace) ? SyslogLevel.Trace
                        : (newdata.Verbosity >= LogConfig.LogEntries.Debug) ? SyslogLevel.Debug : SyslogLevel.Info;
            }, false);
        }
    }
}
