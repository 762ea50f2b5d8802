/*
 * Gives configuration managers a load, copy, edit and save cycle. Each call loads the current
 * object or starts from a new one, clones it, and hands the clone to a callback through a
 * short-lived action object. When that object is disposed, the clone is saved unless the action
 * was cancelled or the data is unchanged. Subclasses supply reading and the two write steps, and
 * saving writes internally first and externally second. GetData runs the same cycle with a
 * callback that always cancels, so reading never saves.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace DalroTo.BriteLio.Config.Data.Manager
{
    using System;

    public abstract class DataManagerBase<TObj> : IDataManager<TObj>
        where TObj : class, ICloneable, new()
    {
        protected abstract TObj GetInternData();
        protected abstract void SetExternData(TObj newdata, TObj olddata);
        protected abstract void SetInternData(TObj newdata, TObj olddata);

        public TObj GetData()
        {
            return Action();
        }

        /// <summary>
        /// With no callback the action is cancelled, so the result is just the loaded copy; in both
        /// cases the returned action.Data may have been replaced by the callback.
        /// </summary>
        public TObj Action(Action<IDataManagerAction<TObj>> actioncall = null, bool uninitialized = false)
        {
            return Action(action =>
            {
                if (actioncall == null)
                {
                    action.Cancel();
                }
                else
                {
                    actioncall(action);
                }
                return action.Data;
            }, uninitialized);
        }

        public TResult Action<TResult>(Func<IDataManagerAction<TObj>, TResult> actioncall = null, bool uninitialized = false)
        {
            // uninitialized skips LoadData, so dataold is a fresh object and the save comparison
            // runs against it, not against the stored config.
            var dataold = uninitialized ? new TObj() : LoadData();
            // Callbacks edit the clone, which leaves dataold untouched for the comparison in
            // SaveData; if Clone returns another type, datanew is null and nothing is saved.
            var datanew = dataold.Clone() as TObj;
            var action = actioncall == null ? new DataManagerAction(null, datanew, dataold) : new DataManagerAction(SaveData, datanew, dataold);
            using (action)
            {
                try
                {
                    if (actioncall != null)
                    {
                        return actioncall(action);
                    }
                    return default(TResult);
                }
                catch
                {
                    // A throwing callback cancels the action before disposal, so a partial edit is
                    // never saved, and the exception is then rethrown.
                    action.Cancel();
                    throw;
                }
            }
        }

        TObj LoadData()
        {
            var dataintern = GetInternData();
            var dataextern = GetExternData();
            if (dataintern == null)
                dataintern = new TObj();
            if (dataextern == null)
                return dataintern;
            return GetMergedData(dataintern, dataextern);
        }

        void SaveData(TObj newdata, TObj olddata)
        {
            // Skips null data and data that Equals reports as unchanged, so a no-op edit triggers
            // neither write.
            if (newdata == null || Equals(newdata, olddata))
            {
                return;
            }
            SetInternData(newdata, olddata);
            SetExternData(newdata, olddata);
        }

        protected virtual TObj GetExternData()
        {
            return default(TObj);
        }

        [ExcludeFromCodeCoverage]
        protected virtual TObj GetMergedData(TObj dataIntern, TObj dataExtern)
        {
            return dataIntern;
        }

        protected delegate void SaveDataDelegate(TObj datanew, TObj dataold);

        protected class DataManagerAction : IDataManagerAction<TObj>, IDisposable
        {
            TObj _datanew;
            TObj _dataold;

            int _disposing;

            SaveDataDelegate SaveCall;

            public DataManagerAction(SaveDataDelegate savecall, TObj datanew, TObj dataold)
            {
                SaveCall = savecall ?? NoCall;
                _datanew = datanew;
                _dataold = dataold;
            }

            public TObj Data
            {
                get
                {
                    if (_disposing != 0)
                        throw new ObjectDisposedException(GetType().FullName);
                    return _datanew;
                }
                set
                {
                    if (_disposing != 0)
                        throw new ObjectDisposedException(GetType().FullName);
                    _datanew = value;
                }
            }

            public void Dispose()
            {
                // Interlocked lets the save run on the first Dispose only, even if Dispose is
                // called again or from another thread; after that, Data throws.
                if (Interlocked.Increment(ref _disposing) == 1)
                    SaveCall(_datanew, _dataold);
            }

            public void Cancel()
            {
                SaveCall = NoCall;
            }

            void NoCall(TObj datanew, TObj dataold)
            {
            }
        }
    }
}
