/*
 * Extension methods that assemble and run a command-line app and give typed and reflective access
 * to its services. RunCLI logs through whatever logs the app offers, applies an HTTP proxy from
 * the environment, then runs the single IAppRun, adding an AppRunPlugin when none exists. Load,
 * ResolveType and Activate ask every registered loader, resolver or activator in service order and
 * return the first non-null result. RequirePlugin returns an existing plugin of a type, or
 * activates and adds a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using DalroTo.Common.Execution.Plugins;
using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Configuration;
using DalroTo.Common.Logging.Implementation.Logs;

namespace DalroTo.Common.Execution
{
    public static class AppExtensionMethods
    {
        public static void AddDefaultCLIPlugins(this IApp app, string[] args)
        {
            var plugins = new List<IPlugin> {
                new RacePlugin(),
                new ArgsPlugin(args),
                new OptionsPlugin(),
                new LogPlugin(),
                new EssentialsPlugin(),
                new AppRunPlugin(),
                new HelpPlugin(),
                new ConfigPlugin(),
                new ConfigFolderPlugin(),
                new ConfigPluginPlugin()
            };

            // Plugins go to Add one at a time, in list order.
            plugins.ForEach((IPlugin p) => app.Add(p));
        }

        public static int RunCLIWithDefaultPlugins(this IApp app, string[] args)
        {
            app.AddDefaultCLIPlugins(args);
            return app.RunCLI();
        }

        public static TPlugin With<TPlugin>(this IApp app, TPlugin plugin)
            where TPlugin : IPlugin
        {
            app.Add(plugin);
            return plugin;
        }

        public static int RunCLI(this IApp app)
        {
            using (var log = ConvenientLogger.Create(GetLog(app), "AppExtensionMethods.RunCLI")) {
                ConfigureProxy(log);
                // Optional, so absence yields null, but more than one IAppRun still throws.
                var runner = app.Require<IAppRun>(true);
                if (runner == null) {
                    log.Write("CreatingDefaultAppRunner");
                    var plugin = new AppRunPlugin();
                    app.Add(plugin);
                    runner = plugin;
                }

                return runner.Run();
            }
        }

        public static IEnumerable<object> RequireAll(this IApp app, Type t)
        {
            // Reflection reaches the generic RequireAll with optional set to true, so a type with
            // no providers yields an empty sequence.
            var enumerable = typeof(IApp).GetMethod(nameof(IApp.RequireAll))
                                         .MakeGenericMethod(t)
                                         .Invoke(app, new object[] { true });
            return ((System.Collections.IEnumerable) enumerable).Cast<object>();
        }

        public static IPlugin RequirePlugin(this IApp app, Type t)
        {
            // Looking up by the single IApp parameter picks the generic overload, not this one; a
            // type that does not implement IPlugin fails at MakeGenericMethod.
            var method = typeof(AppExtensionMethods).GetMethod("RequirePlugin", new Type[] { typeof(IApp) }).MakeGenericMethod(t);
            object[] args = new IApp[] { app };
            return (IPlugin) method.Invoke(null, args);
        }

        public static TPlugin RequirePlugin<TPlugin>(this IApp app)
            where TPlugin : IPlugin
        {
            // An existing plugin is returned; otherwise one is activated from its own type and
            // added, and a null activation throws.
            var plugin = app.Require<TPlugin>(true);
            if (plugin == null) {
                plugin = app.Activate<TPlugin>();
                if (plugin == null)
                    throw new InvalidOperationException("Plugin could not be activated");
                app.Add(plugin);
            }

            return plugin;
        }

        public static ILog GetLog(this IApp app)
        {
            // Every ILog plus one ConfiguredLog per ILogConfiguration is composed; a null
            // configuration falls back to LogConfiguration.Regular.
            var logs = app.RequireAll<ILog>(true)
                          .Concat(app.RequireAll<ILogConfiguration>(true)
                                     .Select(cfg => new ConfiguredLog(cfg ?? LogConfiguration.Regular)));
            var log = CompositeLog.Compose(logs.ToArray());
            return log ?? new ConfiguredLog(LogConfiguration.Regular);
        }

        public static Assembly Load(this IApp app, string asmname)
        {
            // With optional false, enumeration throws when no loader is registered; loaders after
            // the first success are not asked.
            return app.RequireAll<IAssemblyLoader>(false)
                      .Where(loader => loader != null)
                      .Select(loader => new { loader, asm = loader.Load(asmname) })
                      .Where(a => a.asm != null)
                      .Select(a => a.asm)
                      .FirstOrDefault();
        }

        public static Type ResolveType(this IApp app, string typename)
        {
            return app.RequireAll<ITypeResolver>(false)
                      .Select(resolver => new { resolver, type = resolver.Resolve(typename) })
                      .Where(a => a.type != null)
                      .Select(a => a.type)
                      .FirstOrDefault();
        }

        public static TExpected Activate<TExpected>(this IApp app)
        {
            return app.Activate<TExpected>(typeof(TExpected));
        }

        public static TExpected Activate<TExpected>(this IApp app, string implementationtypename)
        {
            if (implementationtypename == null)
                throw new ArgumentNullException(nameof(implementationtypename));
            // A name that cannot be resolved throws TypeLoadException rather than returning
            // default.
            var implementationtype = app.ResolveType(implementationtypename);
            if (implementationtype == null)
                throw new TypeLoadException($"Type not resolved: {implementationtypename} for type expected: {typeof(TExpected)}");
            return app.Activate<TExpected>(implementationtype);
        }

        public static TExpected Activate<TExpected>(this IApp app, Type implementationtype)
        {
            if (implementationtype == null)
                throw new ArgumentNullException(nameof(implementationtype));
            // The first activator that gives non-null wins; if none does, the result is default.
            return app.RequireAll<ITypeActivator>(false)
                      .Select(activator => new {activator, instance = activator.Activate<TExpected>(implementationtype ?? typeof(TExpected))})
                      .Where(a => a.instance != null)
                      .Select(a => a.instance)
                      .FirstOrDefault();
        }

        private static void ConfigureProxy(ConvenientLogger log)
        {
            // The lowercase variable name is checked before the uppercase one.
            var proxy = (Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY"));
            var shownProxy = HideProxyCredentials(proxy);
            log.Write("Configuring http_proxy: " + shownProxy);
            if (!string.IsNullOrEmpty(proxy)) {
                try {
                    // A value the WebProxy constructor rejects is only logged, and the process
                    // default proxy is left unchanged.
                    WebRequest.DefaultWebProxy = new WebProxy(proxy);
                }
                catch (Exception ex) {
                    log.Write("Failed to configure http_proxy " + shownProxy + ": " + ex.Message);
                }
            } else {
                log.Write("No http_proxy environment variable found");
            }
        }

        private static string HideProxyCredentials(string proxy)
        {
            var at = proxy?.LastIndexOf('@') ?? -1;
            if (at < 0)
                return proxy;
            var start = proxy.IndexOf("://", StringComparison.Ordinal);
            start = start < 0 || start > at ? 0 : start + 3;
            return proxy.Substring(0, start) + "***" + proxy.Substring(at);
        }
    }
}
