using System;
using System.Collections.Generic;
using System.Linq;

namespace DalroTo.Common.SCard
{
    /// <summary>
    /// Fans each reader event out to every live observer. Its timeout is the shortest of theirs,
    /// or five seconds while it has none, so polling that starts before the first observer
    /// registers neither busy-loops nor waits forever.
    /// </summary>
    public class CompositeReaderObserver : IReaderObserver
    {
        private static readonly TimeSpan DefaultTimeOut = TimeSpan.FromSeconds(5);

        private readonly List<IReaderObserver> _observers = new List<IReaderObserver>();

        public bool IsAlive => GetAliveObservers().Any();

        public TimeSpan TimeOut
        {
            get
            {
                var alive = GetAliveObservers();
                return alive.Length == 0 ? DefaultTimeOut : alive.Min(o => o.TimeOut);
            }
        }

        public void Add(IReaderObserver observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            lock (_observers)
                _observers.Add(observer);
        }

        public void ReaderStateChanged(string name)
        {
            foreach (var observer in GetAliveObservers()) observer.ReaderStateChanged(name);
        }

        public void ReaderAdded(string name, Func<string, IReader> factory)
        {
            foreach (var observer in GetAliveObservers()) observer.ReaderAdded(name, factory);
        }

        public void ReaderRemoved(string name)
        {
            foreach (var observer in GetAliveObservers()) observer.ReaderRemoved(name);
        }

        private IReaderObserver[] GetAliveObservers()
        {
            lock (_observers)
            {
                _observers.RemoveAll(o => !o.IsAlive);
                return _observers.ToArray();
            }
        }
    }
}
