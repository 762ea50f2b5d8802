/*
 * Provides load, edit and save access to one configuration object. Action loads the current data,
 * which is the internal source merged with an external one when present, and hands a clone to a
 * callback through a DataManagerAction. When that action is disposed, SaveData writes the clone to
 * the internal store and then the external one. A null callback or an exception cancels the save,
 * so GetData only reads.
 */
using System.Diagnostics.CodeAnalysis;
using BriteLio.Config.Data.Manager.Interfaces;

namespace BriteLio.Config.Data.Manager
{
    public abstract class DataManagerBase<TObj>
        : IDataManager<TObj> where TObj : class, ICloneable, new()
    {
        protected delegate void SaveDataDelegate(TObj datanew, TObj dataold);

        /// <summary>
        /// Holds the edited copy and the loaded original. Disposal runs the save delegate at most
        /// once, and after that Data throws.
        /// </summary>
        protected class DataManagerAction : IDataManagerAction<TObj>, IDisposable
        {
            public DataManagerAction(SaveDataDelegate savecall, TObj datanew, TObj dataold)
            {
                // A null delegate becomes NoCall, so Dispose needs no null check and a read-only
                // action saves nothing.
                SaveCall = savecall ?? NoCall;
                _datanew = datanew;
                _dataold = dataold;
            }

            private SaveDataDelegate SaveCall;
            private TObj _datanew;
            private TObj _dataold;
            private int _disposing;

            public TObj Data
            {
                get
                {
                    if (_disposing == 0)
                        return _datanew;

                    throw new ObjectDisposedException(GetType().FullName);
                }
                set
                {
                    if (_disposing == 0)
                    {
                        _datanew = value;
                        return;
                    }
                    throw new ObjectDisposedException(GetType().FullName);
                }
            }

            public void Dispose()
            {
                // Only the first Dispose, even among racing threads, sees 1 and reaches the save;
                // a second call sees 2 and does nothing.
                var disposeCount = Interlocked.Increment(ref _disposing);
                if (disposeCount == 1)
                    SaveCall(_datanew, _dataold);
            }

            /// <summary>
            /// Swaps the save for NoCall, which only has an effect if it runs before Dispose.
            /// </summary>
            public void Cancel()
            {
                SaveCall = NoCall;
            }

            private void NoCall(TObj datanew, TObj dataold)
            {
            }
        }

        // -- Methods -- //
        #region Methods

        protected abstract TObj GetInternalData();
        protected abstract void SetExternalData(TObj newData, TObj oldData);

        protected abstract void SetInternalData(TObj newData, TObj oldData);
        
        public TObj GetData()
        {
            return Action(uninitialized: false);
        }

        public TObj Action(Action<IDataManagerAction<TObj>>? actioncall = null, bool uninitialized = false)
        {
            // Makes the result the edited data. With no callback the action is cancelled, so the
            // caller just gets a fresh clone of the loaded data.
            return Action(action =>
                                {
                                    if (actioncall == null)
                                        action.Cancel();
                                    else
                                        actioncall(action);
                                    return action.Data;
                                }, uninitialized);
        }




        public TResult Action<TResult>(Func<IDataManagerAction<TObj>, TResult>? actioncall = null, bool uninitialized = false)
        {
            var dataOld = uninitialized
                                ? new TObj()
                                : LoadData();
            // The callback edits this clone while dataOld stays as the baseline for SaveData. If
            // Clone yields another type, dataNew is null and SaveData skips.
            var dataNew = dataOld.Clone() as TObj;
            var iDMA = actioncall == null
                                ? new DataManagerAction(null, dataNew, dataOld)
                                : new DataManagerAction(SaveData, dataNew, dataOld);
            // Disposal runs after the callback's return value is computed, so the save happens
            // once the callback has finished.
            using (iDMA)
            {
                try
                {
                    if (actioncall != null)
                        return actioncall((IDataManagerAction<TObj>)iDMA);
                    return default;
                }
                catch
                {
                    // Cancelling before the using block disposes the action stops a failed
                    // callback from persisting partial edits.
                    iDMA.Cancel();
                    throw;
                }
            }
        }

        private TObj? LoadData()
        {
            TObj? config = GetInternalData();
            TObj? serverconfig = GetExternalData();
            // Missing internal data falls back to a default instance, and missing external data
            // means no merge.
            if (config == null)
                config = new TObj();
            if (serverconfig == null)
                return config;
            return GetMergedData(config, serverconfig);
        }

        protected virtual void SaveData(TObj? newdata, TObj? olddata)
        {
            // object.Equals compares references unless TObj overrides Equals, so by default a
            // clone counts as changed.
            if (newdata is null || Equals(newdata, olddata))
                return;
            SetInternalData(newdata, olddata);
            SetExternalData(newdata, olddata);
        }

        protected virtual TObj GetExternalData()
        {
            return default;
        }

        [ExcludeFromCodeCoverage]
        protected virtual TObj GetMergedData(TObj dataIntern, TObj dataExtern)
        {
            return dataIntern;
        }

        #endregion
    }
}
