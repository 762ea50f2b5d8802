/*
 * Holds registered plugins and answers service lookups over them. A lookup takes a snapshot of the
 * plugin list with the App appended last. It returns every member of the requested type in
 * registration order, then every object that IFactoryService members provide for that type.
 * Require insists on at most one answer, RequireAll streams all of them, and a required service
 * that is missing is reported as InvalidOperationException. Disposal happens once and disposes the
 * plugins that implement IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DalroTo.Common.Execution
{
    /// <summary>
    /// Server object that hold and serve IPlugin implementations to IExtendable plugins 
    /// </summary>
    /// <example> With that new app:
    /// using (var app = new App()) {
    ///    app.Register(new SomePlugin());
    ///    app.Register(new OtherPlugin());
    ///    app.Register(new AnotherPlugin());
    /// }
    /// </example>
    public class App : IApp, IEnumerable<IPlugin>, IDisposable, IAgency<IPlugin>
    {
        private readonly IList<IPlugin> _plugins = new List<IPlugin>();
        private readonly object _pluginsGuard = new object();
        private int _dispose = 0;

        public void Register(params IPlugin[] plugins)
        {
            foreach (var plugin in plugins)
                Add(plugin);
        }

        public void Add(IPlugin plugin)
        {
            if (plugin == null)
                throw new ArgumentNullException(nameof(plugin));
            if (_dispose != 0)
                throw new ObjectDisposedException(GetType().Name);

            // Extend runs before the plugin joins the list, so lookups made during Extend do not
            // find the plugin itself; plugins added from within Extend end up ahead of it.
            plugin.Extend(this);
            lock (_pluginsGuard) {
                _plugins.Add(plugin);
            }
        }

        #region IEnumerable<IPlugin>

        //This allows adding plugins within any plugin
        System.Collections.Generic.IEnumerator<IPlugin> System.Collections.Generic.IEnumerable<IPlugin>.GetEnumerator()
        {
            // Enumerates a copy, so plugins added during enumeration do not disturb it.
            return ((IEnumerable<IPlugin>) GetPlugins()).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IPlugin>) GetPlugins()).GetEnumerator();
        }

        #endregion

        #region IApp

        public TService Require<TService>(bool optional = false)
        {
            // A second match throws before SingleOrDefault sees it; with optional true and no
            // match, the result is default.
            return RequireAll<TService>(optional, true).SingleOrDefault();
        }

        public IEnumerable<TService> RequireAll<TService>(bool optional = false)
        {
            return RequireAll<TService>(optional, false);
        }

        /// <summary>
        /// This is an iterator: nothing runs and nothing throws until enumeration, and the
        /// missing-service check happens only after every match has been read.
        /// </summary>
        protected IEnumerable<TService> RequireAll<TService>(bool optional, bool single)
        {
            IEnumerable<TService> participants = GetServices<TService>();

            var found = false;
            foreach (var p in participants) {
                if (found && single)
                    throw new InvalidOperationException(
                        $"Required service {typeof(TService)} appeared multiple times, single was required.");
                found = true;
                yield return p;
            }

            if (!found && !optional)
                throw new InvalidOperationException($"Required service {typeof(TService)} is not available.");
        }

        #endregion

        protected IEnumerable<TService> GetServices<TService>()
        {
            object[] services = GetPlugins()
                .Cast<object>()
                .Concat(new[] { this }) //`this´ always comes last!
                .ToArray();

            // A null from a factory is dropped, as is any provided object that is not a TService.
            return services.Where(o => o is TService).Cast<TService>().Where(s => s != null)
                           .Concat(services.Where(p => p is IFactoryService).Cast<IFactoryService>().Where(p => p != null)
                                           .SelectMany(p => p.Provide(typeof(TService)), (p, svc) => new { p, svc })
                                           .Where(a => a.svc is TService)
                                           .Select(a => new { a.svc, s = (TService) a.svc })
                                           .Where(a => a.s != null)
                                           .Select(a => a.s)
            );
        }

        protected IPlugin[] GetPlugins()
        {
            lock (_pluginsGuard) {
                return _plugins.ToArray();
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call, across threads, gets the count 1; a first call with disposing
            // false still uses it up, and the plugins are then never disposed.
            if (Interlocked.Increment(ref _dispose) == 1 && disposing) {
                lock (_pluginsGuard) {
                    DisposePlugins();
                }
            }
        }

        private void DisposePlugins()
        {
            foreach (IDisposable d in _plugins.OfType<IDisposable>()) {
                d.Dispose();
            }
        }

        #endregion
    }
}
