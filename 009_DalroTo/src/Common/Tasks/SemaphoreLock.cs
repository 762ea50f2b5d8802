/*
 * Limits how many callers hold a section at the same time. Lock adds the caller to current, and
 * while that count exceeds allowed it backs out and waits on a manual reset event. The ticket that
 * Lock returns gives the slot back when disposed and wakes the waiters. Disposing the lock sets a
 * flag, wakes every waiter and closes the event, so a waiting or later Lock call throws
 * ObjectDisposedException.
 */
using System;
using System.Threading;

namespace DalroTo.Common.Tasks {
    public sealed class SemaphoreLock : IDisposable {
        /// <summary>
        /// Allows one holder with none held, which makes it a plain mutual-exclusion lock.
        /// </summary>
        public SemaphoreLock()
            : this(1, 0) { }

        public SemaphoreLock(int allowed, int current) {
            this.allowed = allowed;
            this.current = current;
        }

        private readonly ManualResetEvent ReleaseEvent = new ManualResetEvent(true);

        private int allowed;
        private int current;
        private int dispose;

        public IDisposable Lock() {
            ReleaseEvent.Reset();
            while (dispose == 0 && Interlocked.Increment(ref current) > allowed) {
                Interlocked.Decrement(ref current);
                ReleaseEvent.WaitOne();
            }
            if (this.dispose == 0) {
                return new SemaphoreTicket(Release);
            }
            else {
                throw new ObjectDisposedException("SemaphoreLock", "The lock has been disposed (already / while waiting)");
            }
        }

        private void Release() {
            Interlocked.Decrement(ref current);
            // Set throws once Dispose has closed the event; the count is still given back before
            // that happens.
            try {
                ReleaseEvent.Set();
            }
            catch (ObjectDisposedException) {
            }
        }

        public void Dispose() {
            Interlocked.Increment(ref this.dispose);
            ReleaseEvent.Set();
            ReleaseEvent.Close();
        }

        private sealed class SemaphoreTicket : IDisposable {
            private Action release;

            public SemaphoreTicket(Action release) {
                this.release = release;
            }

            public void Dispose() {
                release();
            }
        }
    }
}
