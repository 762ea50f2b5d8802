/*
 * Callback interface for reader state changes, removals and additions; an addition comes with a
 * factory that builds an IReader from its name.
 */
using System;

namespace DalroTo.Common.SCard
{
    public interface IReaderObserver
    {
        bool IsAlive { get; }
        TimeSpan TimeOut { get; }

        void ReaderStateChanged(string name);

        void ReaderAdded(string name, Func<string, IReader> factory);

        void ReaderRemoved(string name);
    }
}
