/*
 * Looks up services in a SimpleInjector Container and returns default instead of failing when a
 * type has no matching registration.
 */
using SimpleInjector;
using System;

namespace DalroTo.Common.Execution.IOC
{
    public class SimpleInjectorResolver : IResolver
    {
        private readonly Container _container;

        public SimpleInjectorResolver(Container container)
        {
            this._container = container;
        }

        public TExpected Resolve<TExpected>(Type implementationtype)
        {
            if (implementationtype == null)
            {
                implementationtype = typeof(TExpected);
            }
            // Falls back to the TExpected registration. For example, Resolve<IRunner>(typeof(X))
            // with X unregistered uses IRunner's registration, and returns an instance only if
            // that registration's implementation type is assignable to both X and IRunner.
            InstanceProducer rt = this._container.GetRegistration(implementationtype) ?? this._container.GetRegistration(typeof(TExpected));
            if (rt == null || !implementationtype.IsAssignableFrom(rt.Registration.ImplementationType) || !typeof(TExpected).IsAssignableFrom(rt.Registration.ImplementationType))
            {
                return default(TExpected);
            }
            return (TExpected)rt.GetInstance();
        }

        public TService Resolve<TService>()
        {
            return this.Resolve<TService>(typeof(TService));
        }
    }
}
