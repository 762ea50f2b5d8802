using System.IO;
using System.Threading;

namespace DalroTo.BriteLio.Config.Data.Backend
{
    /// <summary>
    /// A store in one file: reads and writes go one at a time through Semaphore; what the file
    /// holds and how is left to GetData and SetData.
    /// </summary>
    public abstract class DataBackendBase<TObj> : IDataBackend<TObj> where TObj : class, new()
    {
        protected abstract SemaphoreSlim Semaphore { get; }

        public abstract string Path { get; set; }

        public bool Exists => File.Exists(Path);

        protected abstract TObj GetData();

        protected abstract void SetData(TObj data);

        public TObj Data
        {
            get
            {
                Semaphore.Wait();
                try
                {
                    return GetData();
                }
                finally
                {
                    Semaphore.Release();
                }
            }
            set
            {
                Semaphore.Wait();
                try
                {
                    SetData(value);
                }
                finally
                {
                    Semaphore.Release();
                }
            }
        }
    }

    /// <summary>
    /// A store of the program's own data (as opposed to a system file).
    /// </summary>
    public interface IInternDataBackend<TObj> : IDataBackend<TObj> where TObj : class, new()
    {
    }
}
