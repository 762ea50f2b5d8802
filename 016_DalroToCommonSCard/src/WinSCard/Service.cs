/*
 * Tracks which readers the service can see, using the PnP notification pseudo-reader to wait for
 * readers being added or removed. Each cycle of the WinSCardClient loop waits on GetStatusChange,
 * then Act lists the readers and diffs the list against readerNames, reporting removals before
 * additions. readerNames is locked for every read and update, and observers are called outside the
 * lock. Readers are handed out through GetReader, which also serves as the factory passed along
 * with each ReaderAdded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.Common.Logging;
using DalroTo.Common.Tasks;

namespace DalroTo.Common.SCard.WinSCard
{
    public class Service : WinSCardClient, IService
    {
        /// <summary>
        /// Special reader name that GetStatusChange treats as a watch on the set of readers rather
        /// than a real device.
        /// </summary>
        private const string PNP_NOTIFICATION = @"\\?PnP?\Notification";

        private readonly ConvenientLogger _log;

        protected readonly CompositeReaderObserver Observers = new CompositeReaderObserver();

        /// <summary>
        /// Names seen by the last successful listing; shared between the loop and ListReaders, so
        /// always accessed under a lock on itself.
        /// </summary>
        protected readonly List<string> readerNames = new List<string>();

        public Service(IWinSCard winscard, ITaskRunner taskRunner, ILog log)
            : base(winscard, taskRunner, log)
        {
            _log = ConvenientLogger.CreateFor(log, this);
        }

        /// <summary>
        /// Sleep between failed context attempts equals the observers' timeout.
        /// </summary>
        protected override TimeSpan RetryTimeout => Observers.TimeOut;

        /// <summary>
        /// Returns true when the PnP entry reports SCARD_STATE_CHANGED; the result is only logged
        /// here, since Act resyncs the list every cycle.
        /// </summary>
        protected override bool AwaitChange()
        {
            using (var section = _log.Section("AwaitChange"))
            {
                // The known reader count goes in the upper 16 bits of the current state; example:
                // 2 readers gives 0x00020000.
                var rgreaderstates = readerNames.Count;

                var arr = new[]
                {
                    new SCARD_READERSTATE
                    {
                        szReader = PNP_NOTIFICATION,
                        dwCurrentState = (SCardState) ((uint) rgreaderstates << 16),
                    }
                };

                section.Write("GetStatusChange", new
                {
                    hContext,
                    Observers.TimeOut,
                    result
                });

                bool changed;
                var ts = System.Diagnostics.Stopwatch.GetTimestamp();
                SCardError res;

                winscard.GetStatusChange(hContext, Observers.TimeOut, arr, out res);
                
                section.Write("TimeTaken", () => (object) TimeSpan.FromSeconds((System.Diagnostics.Stopwatch.GetTimestamp() - (double)ts) / System.Diagnostics.Stopwatch.Frequency));

                // A timeout leaves result untouched; any other outcome, including errors, is
                // stored so EnsureContext can act on it next cycle.
                if (res == SCardError.SCARD_E_TIMEOUT)
                {
                    changed = false;
                }
                else
                {
                    result = res;
                    changed = (arr[0].dwEventState).HasFlag(SCardState.SCARD_STATE_CHANGED);
                }

                section.Write("Result", new
                {
                    changed,
                    res
                });
                return changed;
            }
        }

        /// <summary>
        /// Runs after every wait, whether or not a change was seen, so the name list is resynced
        /// each cycle; error codes not handled below leave it unchanged.
        /// </summary>
        protected override void Act(bool changed)
        {
            using (_log.Section("Act"))
            {
                // 256 * 16 gives a 4096-byte buffer; ListReaders replaces listBufferSize with the
                // length it actually wrote.
                const int size = 256 * 16;
                var listBufferSize = size;
                var readers = new byte[listBufferSize];

                SCardError res =
                    winscard.ListReaders(hContext, null, readers, ref listBufferSize);
                switch (res)
                {
                    // No service or no readers means every known reader is gone; the list is
                    // copied and cleared under the lock, and each removal is reported afterwards.
                    case SCardError.SCARD_E_NO_SERVICE:
                    case SCardError.SCARD_E_NO_READERS_AVAILABLE:
                        string[] toRemove;
                        lock (readerNames)
                        {
                            toRemove = readerNames.ToArray();
                            readerNames.Clear();
                        }
                        foreach (var name in toRemove) NotifyReader(Observers, name, false);
                        break;

                    // The reply is a sequence of NUL-terminated names; empty entries are dropped
                    // before comparing.
                    case 0:
                        var foundReaders =
                            winscard.CBytesToStrings(readers, 0, listBufferSize).Where(name => !String.IsNullOrEmpty(name)).ToArray();
                        string[] inserted;
                        string[] removed;
                        // Set differences against the old list; example: old {A, B}, found {B, C}
                        // gives removed {A} and inserted {C}, leaving {B, C}.
                        lock (readerNames)
                        {
                            inserted = foundReaders.Except(readerNames).ToArray();
                            removed = readerNames.Except(foundReaders).ToArray();
                            foreach (var name in removed) readerNames.Remove(name);
                            foreach (var name in inserted) readerNames.Add(name);
                        }
                        // Removals go out before additions, so an observer sees a name disappear
                        // before a new one appears.
                        foreach (var name in removed) NotifyReader(Observers, name, false);
                        foreach (var name in inserted) NotifyReader(Observers, name, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Additions pass GetReader as the factory, so the observer builds the IReader itself when
        /// it wants one.
        /// </summary>
        private void NotifyReader(IReaderObserver observer, string name, bool added)
        {
            if (added)
                observer.ReaderAdded(name, GetReader);
            else
                observer.ReaderRemoved(name);
        }

        /// <summary>
        /// The new observer alone receives an addition for each reader already known; existing
        /// observers are not notified again.
        /// </summary>
        public virtual void Register(IReaderObserver observer)
        {
            if (observer == null) throw new ArgumentNullException("observer");
            Observers.Add(observer);
            foreach (var name in ListReaders()) NotifyReader(observer, name, true);
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate it while the loop changes
        /// the list.
        /// </summary>
        public virtual string[] ListReaders()
        {
            lock (readerNames)
                return readerNames.ToArray();
        }

        /// <summary>
        /// Builds a new Reader on every call, sharing this service's IWinSCard, scope, task runner
        /// and logger; the reader sets up its own context once its loop is started.
        /// </summary>
        public virtual IReader GetReader(string name)
        {
            return new Reader(name, winscard, scope, taskRunner, _log);
        }
    }
}
