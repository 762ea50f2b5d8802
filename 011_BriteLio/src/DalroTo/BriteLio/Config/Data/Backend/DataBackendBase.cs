using System;
using System.Threading;
using DalroTo.BriteLio.Common.Sections;

namespace DalroTo.BriteLio.Config.Data.Backend
{
    /// <summary>
    /// Caches one instance per backend and serialises reads and writes of the underlying store.
    /// </summary>
    public abstract class DataBackendBase<TObj>
        : IDataBackend<TObj>
        where TObj : class, new()
    {
        protected DataBackendBase()
        {
            // The semaphore is named after the concrete type, so all backends of the same type
            // share one lock.
            Semaphore = new Semaphore(1, 1, GetType().FullName);
        }

        private TObj DataInstance { get; set; }

        private Semaphore Semaphore { get; }

        /// <summary>
        ///     Implement this method in child classes. It will encapsulated, the caller will not be blocked by itself
        /// </summary>
        protected abstract TObj GetData();

        /// <summary>
        ///     Implement this method in child classes. It will encapsulated, the caller will not be blocked by itself
        /// </summary>
        protected abstract void SetData(TObj data);

        public virtual TObj LoadData()
        {
            // The store is read only once. Later loads are served from the cache until SaveData
            // replaces it.
            if (DataInstance == null)
            {
                using (new SemaphoreSection(Semaphore))
                {
                    DataInstance = GetData();
                }
            }

            // When TObj is ICloneable, callers get a copy and cannot alter the cache. Otherwise
            // the cached instance itself is returned.
            return (DataInstance as ICloneable)?.Clone() as TObj ?? DataInstance;
        }

        public virtual void SaveData(TObj value)
        {
            var data = ((value as ICloneable)?.Clone()) as TObj ?? value;
            if (data == null)
            {
                return;
            }

            using (new SemaphoreSection(Semaphore))
            {
                // The write happens before the cache is replaced, so a throwing SetData leaves the
                // cached data untouched.
                SetData(data);
                DataInstance = data;
            }
        }
    }
}
