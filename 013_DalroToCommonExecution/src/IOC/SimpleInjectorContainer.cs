/*
 * Adapts a SimpleInjector Container to the IContainer interface and forwards each registration
 * call to it. Later registrations for the same service replace earlier ones, because overriding is
 * switched on at construction. Resolution goes through one SimpleInjectorResolver, which Compile
 * creates on first use and then reuses, and factories that need a resolver get that same instance.
 * Disposal passes through to the wrapped container exactly once.
 */
using SimpleInjector;
using System;
using System.Threading;

namespace DalroTo.Common.Execution.IOC
{
    public class SimpleInjectorContainer : IContainer
    {
        /// <summary>
        /// Counts Dispose calls; only the call that raises it to 1 disposes the container, so a
        /// second or concurrent Dispose call does nothing.
        /// </summary>
        private int _dispose = 0;
        private readonly Container _container;

        private IResolver _resolver;

        public SimpleInjectorContainer(Container container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            this._container = container;
            this._container.Options.AllowOverridingRegistrations = true;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            if (Interlocked.Increment(ref this._dispose) == 1)
            {
                this._container.Dispose();
            }
        }

        public void RegisterResolver(Func<Type, object> resolver)
        {
            // The resolver is first called as a probe, and if it returns null the type is left
            // unregistered. Otherwise the registered delegate calls the resolver again, so the
            // probed instance itself is never handed out.
            this._container.ResolveUnregisteredType += delegate (object s, UnregisteredTypeEventArgs e)
            {
                object instance = resolver(e.UnregisteredServiceType);
                if (instance != null)
                {
                    e.Register(() => resolver(e.UnregisteredServiceType));
                }
            };
        }


        public void RegisterSingleton<TImplementation>(TImplementation singleton)
            where TImplementation : class
        {
            this._container.RegisterInstance<TImplementation>(singleton);
        }

        public void Register<TImplementation>()
            where TImplementation : class
        {
            this._container.Register<TImplementation>();
        }

        public void RegisterSingleton<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            this._container.Register<TService, TImplementation>(Lifestyle.Singleton);
        }

        public void Register<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            this._container.Register<TService, TImplementation>();
        }

        public void RegisterFactory<TService>(Func<TService> factory)
            where TService : class
        {
            this._container.Register<TService>(factory);
        }

        public void RegisterFactory<TService>(Func<IResolver, TService> factory)
            where TService : class
        {
            // Compile runs when the service is resolved, not at registration, and it returns the
            // cached resolver.
            this._container.Register<TService>(() => factory(this.Compile()));
        }

        public IResolver Compile()
        {
            return this._resolver = this._resolver ?? new SimpleInjectorResolver(this._container);
        }

        public InstanceProducer GetRegistration(Type type)
        {
            return this._container.GetRegistration(type);
        }

        public void Verify()
        {
            this._container.Verify();
        }
    }
}
