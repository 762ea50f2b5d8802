using System;

namespace DalroTo.Common.Execution.IOC
{
    /// <summary>
    /// Interface to resolve services from the Container.
    /// </summary>
    public interface IResolver
    {
        /// <summary>
        /// Resolves by the service type itself.
        /// </summary>
        TService Resolve<TService>();
        /// <summary>
        /// A null implementation type resolves the same as TService.
        /// </summary>
        TService Resolve<TService>(Type implementationType);
    }
}
