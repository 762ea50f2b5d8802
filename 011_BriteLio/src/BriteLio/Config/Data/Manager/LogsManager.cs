/*
 * Manages the log configuration, which is kept in the internal backend, while the remote-logging
 * expiry is read from the promtail backend. Reads return the stored config with only that expiry
 * overwritten. Writes save the config internally and push it to the syslog backend, the promtail
 * backend and the service's log level.
 */
using BriteLio.Config.Data.Backend.Logs;
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Transport.Models.Maintenance;
using BriteLio.Transport.Models.Service;
using System;

namespace BriteLio.Config.Data.Manager
{
    public class LogsManager : DataManagerBase<LogConfig>, ILogManager
    {
        private readonly IInternLogConfigDataBackend _logBackend;
        private readonly IServiceDataManager _serviceDataManager;
        private readonly IExternSyslogBackend _externSyslogBackend;
        private readonly IExternalPromtailBackend _externalPromtailBackend;

        public LogsManager(IInternLogConfigDataBackend logBackend, IServiceDataManager serviceDataManager, IExternSyslogBackend externSyslogBackend, IExternalPromtailBackend externalPromtailBackend)
        {
            // Every dependency is required, so a null one fails here rather than at first use.
            if (logBackend == null) throw new ArgumentNullException(nameof(logBackend));
            if (serviceDataManager == null) throw new ArgumentNullException(nameof(serviceDataManager));
            if (externSyslogBackend == null) throw new ArgumentNullException(nameof(externSyslogBackend));
            if (externalPromtailBackend == null) throw new ArgumentNullException(nameof(externalPromtailBackend));
            _logBackend = logBackend;
            _serviceDataManager = serviceDataManager;
            _externSyslogBackend = externSyslogBackend;
            _externalPromtailBackend = externalPromtailBackend;
        }

        protected override LogConfig GetInternalData() => _logBackend.LoadData();

        protected override LogConfig GetExternalData()
        {
            // If the promtail backend returns null, the expiry falls back to its type's default.
            return new LogConfig() { RemoteLoggingValidUntil = _externalPromtailBackend.LoadData()?.RemoteLoggingValidUntil ?? default };
        }

        protected override void SetInternalData(LogConfig newData, LogConfig oldData)
            => _logBackend.SaveData(newData);

        protected override LogConfig GetMergedData(LogConfig dataIntern, LogConfig dataExtern)
        {
            // Only the expiry is taken from the external side; the internal object is changed in
            // place and returned.
            dataIntern.RemoteLoggingValidUntil = dataExtern.RemoteLoggingValidUntil;
            return dataIntern;
        }

        /// <summary>
        /// Writes syslog, then remote logging, then the DalroTo service log level.
        /// </summary>
        protected override void SetExternalData(LogConfig newData, LogConfig oldData)
        {
            _externSyslogBackend.SaveData(newData);
            _externalPromtailBackend.SaveData(newData);
            // Relies on the numeric order of LogVerbosity. Debug or above maps to Debug, Info
            // or above to Notice, and anything lower to Info.
            _serviceDataManager.Action((a) => { a.Data.DalroToConfig.LogLevel = (int)newData.Verbosity >= (int)LogVerbosity.Debug ? SyslogLevel.Debug : (int)newData.Verbosity >= (int)LogVerbosity.Info ? SyslogLevel.Notice : SyslogLevel.Info; });
        }
    }
}
