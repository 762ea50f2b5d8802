/*
 * Fronts a ConfigService for the app. It receives config sources and handlers through its agency
 * interfaces, serves the combined source as a factory service, and passes TryLoad and TrySave
 * through while logging their arguments and results. Sources go both into the service and into the
 * combined source; handlers go only into the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.Common.Config;

namespace DalroTo.Common.Execution.Plugins
{
    public class ConfigPlugin : Plugin, IFactoryService, IConfigService, IAgency<IConfigSource>, IAgency<IConfigHandler>
    {
        private IConfigSource _configSource;
        private ConfigService _configService = new ConfigService();

        #region IFactoryService

        public IEnumerable<object> Provide(Type serviceType)
        {
            // Matches a request for IConfigSource or any type it derives from, such as object;
            // before any source is registered, FolderConfigSource.Default is served.
            if (serviceType.IsAssignableFrom(typeof(IConfigSource)))
                yield return _configSource ?? FolderConfigSource.Default;
        }

        #endregion

        #region IAgency

        public void Register(params IConfigHandler[] participant)
        {
            using (var log = Log.Section("Register")) {
                foreach (var p in participant) {
                    log.Write("Handler", p);
                    _configService.RegisterHandler(p);
                }
            }
        }

        public void Register(params IConfigSource[] participant)
        {
            using (var log = Log.Section("Register")) {
                foreach (var p in participant) {
                    log.Write("Source", p);
                    _configService.RegisterSource(p);
                }

                // The array handed to Combine holds the previous combination first, then this
                // call's sources in the order given.
                _configSource = MultiConfigSource.Combine(new[] { _configSource }.Concat(participant).ToArray());
            }
        }

        #endregion

        #region IConfigService

        public bool TryLoad(Type type, string key, out object value)
        {
            using (var log = Log.Section("TryLoad")) {
                log.Write("args", new { type, key });
                var result = _configService.TryLoad(type, key, out value);
                log.Write("results", new { result, value });
                return result;
            }
        }

        public bool TrySave(Type type, string key, object value)
        {
            using (var log = Log.Section("TrySave")) {
                log.Write("args", new { type, key });
                var result = _configService.TrySave(type, key, value);
                log.Write("results", new { result, value });
                return result;
            }
        }

        #endregion
    }
}
