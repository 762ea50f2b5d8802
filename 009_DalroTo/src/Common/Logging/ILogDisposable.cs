using System;

namespace DalroTo.Common.Logging
{
    /// <summary>
    /// A log that ends its section when disposed.
    /// </summary>
    public interface ILogDisposable : ILog, IDisposable
    {
    }
}
