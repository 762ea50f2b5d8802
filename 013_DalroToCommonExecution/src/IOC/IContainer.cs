/*
 * Declares the registration side of dependency injection: services are registered by type,
 * factory, instance or fallback resolver, then obtained through an IResolver.
 */
using SimpleInjector;
using System;

namespace DalroTo.Common.Execution.IOC
{
    /// <summary>
    /// IOC container for Dependency Injection usage during runtime.
    /// </summary>
    public interface IContainer : IDisposable
    {
        void Register<TImplementation>()
            where TImplementation : class;

        void RegisterSingleton<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService;

        void Register<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService;

        void RegisterFactory<TService>(Func<TService> factory)
            where TService : class;

        void RegisterFactory<TService>(Func<IResolver, TService> factory)
            where TService : class;

        void RegisterSingleton<TService>(TService singleton)
            where TService : class;

        /// <summary>
        /// Fallback for types without an explicit registration; it receives the requested type and
        /// returns an instance, or null to leave it unhandled.
        /// </summary>
        void RegisterResolver(Func<Type, object> resolver);

        /// <summary>
        /// Produces the IResolver used to obtain the registered services.
        /// </summary>
        IResolver Compile();

        /// <summary>
        /// Exposes the SimpleInjector registration for a type to callers.
        /// </summary>
        InstanceProducer GetRegistration(Type type);
    }
}
