/*
 * Connects ProxyConfig to an internal and an external backend through the DataManagerBase hooks,
 * passing data straight through on every load and save. Merging returns the internal copy only, so
 * external values read during a merge are dropped. The constructor gets a log handler scoped to
 * this instance from the log service.
 */
using BriteLio.Config.Data.Manager.Interfaces;
using BriteLio.Common.Logging;
using BriteLio.Config.Data.Backend.Proxy;
using BriteLio.Transport.Models.Network;

namespace BriteLio.Config.Data.Manager
{
    public class ProxyDataManager : DataManagerBase<ProxyConfig>, IProxyDataManager
    {
        private readonly ILogHandler _log;

        private readonly IInternalProxyDataBackend _internalProxyBackend;
        private readonly IExternalProxyDataBackend _externalProxyBackend;

        public ProxyDataManager(ILogService logService,
             IInternalProxyDataBackend internalBackend,
             IExternalProxyDataBackend externalBackend)
        {
            _log = logService.GetHandler<ProxyDataManager>(this);

            _internalProxyBackend = internalBackend;
            _externalProxyBackend = externalBackend;
        }

        protected override ProxyConfig GetInternalData()
        {
            return _internalProxyBackend.LoadData();
        }

        protected override ProxyConfig GetExternalData()
        {
            return _externalProxyBackend.LoadData();
        }

        protected override ProxyConfig GetMergedData(ProxyConfig dataIntern, ProxyConfig dataExtern)
        {
            // External data is ignored here; the internal copy wins whenever both are present.
            return dataIntern;
        }

        protected override void SetInternalData(ProxyConfig newdata, ProxyConfig olddata)
        {
            _internalProxyBackend.SaveData(newdata);
        }

        protected override void SetExternalData(ProxyConfig newdata, ProxyConfig olddata)
        {
            // The external backend receives the same object that is saved internally.
            _externalProxyBackend.SaveData(newdata);
        }
    }
}
