/*
 * Base for the background observation loops of Service and Reader. Init starts Observe on the task
 * runner once; each pass makes sure a context exists, waits with AwaitChange, hands its answer to
 * Act, and schedules itself again while observing is set. Dispose clears observing and releases
 * the context, which ends the loop after its current pass. Subclasses share result, hContext and
 * observing with this loop.
 */
using System;
using DalroTo.Common.Logging;
using DalroTo.Common.Tasks;

namespace DalroTo.Common.SCard.WinSCard
{
    public abstract class WinSCardClient
    {
        protected readonly IWinSCard winscard;
        protected readonly ITaskRunner taskRunner;
        private readonly ConvenientLogger _log;

        /// <summary>
        /// Starts as "no service" so the first pass always establishes a context; any later nonzero
        /// value left by a subclass also forces a new one.
        /// </summary>
        protected SCardError result = SCardError.SCARD_E_NO_SERVICE;
        protected SCardScope scope;

        /// <summary>
        /// Context handle; zero means none is held.
        /// </summary>
        protected int hContext;

        /// <summary>
        /// Loop flag; Init sets it, and Dispose or a subclass clears it to stop rescheduling.
        /// </summary>
        protected bool observing;

        /// <summary>
        /// How long to sleep after a failed attempt to establish a context.
        /// </summary>
        protected abstract TimeSpan RetryTimeout { get; }

        protected WinSCardClient(IWinSCard winscard, ITaskRunner taskRunner, ILog log)
        {
            if (winscard == null) throw new ArgumentNullException("winscard");
            if (taskRunner == null) throw new ArgumentNullException("taskRunner");
            _log = ConvenientLogger.CreateFor(log, this);
            this.winscard = winscard;
            this.taskRunner = taskRunner;
        }

        /// <summary>
        /// Guarded by the flag, so repeated calls start one loop rather than several.
        /// </summary>
        public void Init()
        {
            if (!observing)
            {
                observing = true;

                taskRunner.Run(Observe);
            }
        }

        /// <summary>
        /// Clears the flag first, then releases the context if one is held and zeroes the handle.
        /// </summary>
        public void Dispose()
        {
            observing = false;
            if (hContext != 0) winscard.ReleaseContext(hContext);
            hContext = 0;
        }

        /// <summary>
        /// Reschedules itself rather than looping in place, so each pass is a separate task run.
        /// </summary>
        protected void Observe()
        {
            using (_log.Section("Observe"))
            {
                ObserveAction();
                if (observing)
                    taskRunner.Run(Observe);
            }
        }

        /// <summary>
        /// Act always runs after AwaitChange, even when AwaitChange returned without a change.
        /// </summary>
        protected virtual void ObserveAction()
        {
            EnsureContext();
            Act(AwaitChange());
        }

        /// <summary>
        /// Tries to establish a context while result is nonzero; after a failed attempt it sleeps
        /// RetryTimeout and returns, so each pass makes at most one attempt.
        /// </summary>
        protected virtual void EnsureContext()
        {
            using (var section = _log.Section("EnsureContext"))
            {
                // A missing handle is treated like a service error, even if the last call
                // succeeded.
                if (hContext == 0) result = SCardError.SCARD_E_NO_SERVICE;
                var retry = ShouldRetryEstablishContext(result);
                while (retry)
                {
                    section.Write("NOK.TryingToEstablishContext", new
                    {
                        scope,
                        hContext, 
                        result
                    });
                    // The wrapper releases any existing handle before asking for a new one.
                    winscard.EstablishContext(scope, ref hContext, out result);
                    retry = ShouldRetryEstablishContext(result);
                   
                    if (retry)
                    {
                        section.Write("NOK.Sleeping", result);
                        System.Threading.Thread.Sleep(RetryTimeout);
                        section.Write("NOK.Awoken", result);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Any nonzero result triggers a retry; subclasses can override this to keep a context on
        /// some errors.
        /// </summary>
        protected virtual bool ShouldRetryEstablishContext(SCardError result)
        {
            if (result == 0) return false;
            return true;
        }

        protected abstract bool AwaitChange();

        protected abstract void Act(bool changed);
    }
}
