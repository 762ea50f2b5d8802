/*
 * Watches one reader on a background loop driven by WinSCardClient. Each cycle calls
 * GetStatusChange with the last known state, which returns when the state differs or the observer
 * timeout passes, then stores the new state and hex ATR and tells observers only when the ATR
 * changed. A failing call ends observation: observers get ReaderRemoved and the reader disposes
 * its context. Status, StatusDescription and GetCard are computed from the stored state, ATR and
 * last result.
 */
using System;
using DalroTo.Common.Logging;
using DalroTo.Common.Tasks;

namespace DalroTo.Common.SCard.WinSCard
{
    public class Reader : WinSCardClient, IReader
    {
        public string Name { get; private set; }

        /// <summary>
        /// Composite of all registered observers; its TimeOut sets both the status-change wait and
        /// the context retry sleep.
        /// </summary>
        protected readonly CompositeReaderObserver Observers = new CompositeReaderObserver();

        private readonly object observeSyncObj = new object();

        /// <summary>
        /// Event state from the last successful GetStatusChange; it is passed back as the current
        /// state so the next call waits for a difference.
        /// </summary>
        protected SCardState currentstate;

        /// <summary>
        /// The XOR shows, in binary, the bits of currentstate outside the recognised flag mask,
        /// such as any count the native call puts in the upper bits.
        /// </summary>
        public string StatusDescription => $"{Status}; {result}; {RecognisedState}, {winscard.UIntToBin((uint) (RecognisedState ^ currentstate))}; {AtrId}";

        /// <summary>
        /// Checked in priority order: any error gives Fault, then CardReady, then CardPresent, then
        /// Empty, and a state with none of these flags gives Unknown.
        /// </summary>
        public ReaderStatus Status
        {
            get
            {
                if (!HasError)
                {
                    if (!CardReady)
                    {
                        if (!CardPresent)
                        {
                            if (!IsEmpty)
                                return ReaderStatus.Unknown;
                            return ReaderStatus.Empty;
                        }
                        return ReaderStatus.CardPresent;
                    }
                    return ReaderStatus.CardReady;
                }
                return ReaderStatus.Fault;
            }
        }

        protected string AtrId { get; set; }

        protected bool IsEmpty
        {
            get { return currentstate.HasFlag(SCardState.SCARD_STATE_EMPTY); }
        }

        protected bool CardPresent
        {
            get { return currentstate.HasFlag(SCardState.SCARD_STATE_PRESENT); }
        }

        /// <summary>
        /// A present card counts as ready only once its ATR is known and it is neither held
        /// exclusively nor mute.
        /// </summary>
        protected bool CardReady
        {
            get
            {
                return CardPresent && AtrId != null && !currentstate.HasFlag(SCardState.SCARD_STATE_EXCLUSIVE) &&
                       !currentstate.HasFlag(SCardState.SCARD_STATE_MUTE);
            }
        }

        protected bool HasError
        {
            get { return result != 0; }
        }

        /// <summary>
        /// Masks currentstate down to the named state flags, dropping any other bits the native
        /// call sets.
        /// </summary>
        protected SCardState RecognisedState
        {
            get
            {
                return currentstate &
                       (SCardState.SCARD_STATE_IGNORE |
                        SCardState.SCARD_STATE_CHANGED |
                        SCardState.SCARD_STATE_UNKNOWN |
                        SCardState.SCARD_STATE_UNAVAILABLE |
                        SCardState.SCARD_STATE_EMPTY |
                        SCardState.SCARD_STATE_PRESENT |
                        SCardState.SCARD_STATE_ATRMATCH |
                        SCardState.SCARD_STATE_EXCLUSIVE |
                        SCardState.SCARD_STATE_INUSE |
                        SCardState.SCARD_STATE_MUTE |
                        SCardState.SCARD_STATE_UNPOWERED);
            }
        }

        /// <summary>
        /// Uses the observers' timeout so waits and retries follow the registered observers.
        /// </summary>
        protected override TimeSpan RetryTimeout => Observers.TimeOut;

        private readonly ConvenientLogger _log;

        public Reader(string name, IWinSCard winscard, SCardScope scope, ITaskRunner taskrunner, ILog log)
            : base(winscard, taskrunner, log)
        {
            _log = ConvenientLogger.CreateFor(log, this);
            Name = name;
            this.scope = scope;
        }

        public override string ToString()
        {
            return "SCard reader '" + Name + "': " + StatusDescription;
        }

        /// <summary>
        /// Hands out a new card object only while an ATR is known; with no card, or before the
        /// first status change, it returns null.
        /// </summary>
        public virtual ICard GetCard()
        {
            _log.Write("GetCard", new
            {
                Name,
                AtrId
            });
            if (AtrId != null) return CreateCard();
            return null;
        }

        /// <summary>
        /// The card reuses this reader's context handle, so it works only while the reader has not
        /// been disposed.
        /// </summary>
        protected virtual ICard CreateCard()
        {
            return new Card(AtrId, Name, winscard, hContext, _log);
        }

        /// <summary>
        /// The new observer is told of a state change at once, so it can read the current Status
        /// without waiting for the next event.
        /// </summary>
        public void Register(IReaderObserver observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            Observers.Add(observer);
            NotifyChange(observer);
        }

        /// <summary>
        /// Returns true only when the ATR differs from the stored one, so insertion, removal or a
        /// different card are reported while other state flag changes are not.
        /// </summary>
        protected override bool AwaitChange()
        {
            using (var section = _log.Section("AwaitChange"))
            {

                // A single entry for this reader; dwCurrentState tells the call which state to
                // wait to change from.
                var arr = new[]
                { new SCARD_READERSTATE { szReader = Name, dwCurrentState = currentstate } };

                section.Write("GetStatusChange", new
                {
                    hContext,
                    Observers.TimeOut,
                    result
                });
                var ts = System.Diagnostics.Stopwatch.GetTimestamp();
                SCardError res;

                winscard.GetStatusChange(hContext, Observers.TimeOut, arr, out res);
                section.Write("TimeTaken", () => (object) TimeSpan.FromSeconds((System.Diagnostics.Stopwatch.GetTimestamp() - (double) ts) / System.Diagnostics.Stopwatch.Frequency));

                bool changed;
                // Success stores result and state. Example: a removed card returns cbAtr 0, so atr
                // becomes null, differs from the old hex ATR, and changed is true.
                if (res == 0)
                {
                    result = res;
                    currentstate = arr[0].dwEventState;
                    var atr = (arr[0].cbAtr == 0)
                        ? null
                        : winscard.BytesToHex(arr[0].rgbAtr, 0, arr[0].cbAtr);
                    changed = atr != AtrId;
                    AtrId = atr;
                }
                else if (res == SCardError.SCARD_E_TIMEOUT)
                {
                    // A timeout only means nothing happened in the wait; state, ATR and result are
                    // left as they were.
                    changed = false;
                }
                else
                {
                    // Any other error is stored and stops observing, which makes Act report the
                    // reader as removed and dispose it.
                    changed = false;
                    result = res;
                    observing = false;
                }

                section.Write("Result", new
                {
                    Name, 
                    observing,
                    changed,
                    res,
                    rgcurrent = arr[0].dwCurrentState,
                    rgev = arr[0].dwEventState,
                    description = StatusDescription
                });

                return changed;
            }
        }


        /// <summary>
        /// Runs after each AwaitChange; when observing was cleared, observers first get any change,
        /// then the removal, and only then is the context released.
        /// </summary>
        protected override void Act(bool changed)
        {
            if (changed)
                NotifyChange(Observers);
            if (!observing)
            {
                NotifyRemoved(Observers);
                Dispose();
            }
        }

        protected virtual void NotifyChange(IReaderObserver observer)
        {
            _log.Write("NotifyChange", Name);
            observer.ReaderStateChanged(Name);
        }

        protected virtual void NotifyRemoved(IReaderObserver observer)
        {
            _log.Write("NotifyRemoved", Name);
            observer.ReaderRemoved(Name);
        }
    }
}
