/*
 * Drives an IRunner taken from the app through a start, repeated bounded waits for completion, and
 * a stop, then reports the outcome as an integer return code. Run and Cancel share ReturnCode and
 * a manual-reset event. Cancel records Cancelled, stops the runner and sets the event, so a
 * waiting Run wakes early and leaves its loop. ReturnCode also makes Run return at once when it is
 * not Success on entry.
 */
using System;
using System.Threading;

namespace DalroTo.Common.Execution.Plugins
{
    public class AppRunPlugin : Plugin, IAppRun
    {
        [Flags]
        public enum RC
        {
            Success = 0, StartError = 1, RunError = 2, StopError = 3, Cancelled = 4
        }

        public RC ReturnCode { get; protected set; }
        private IRunner _runner;
        public TimeSpan AwaitTimeout { get; set; } = TimeSpan.FromMilliseconds(10000);
        private ManualResetEventSlim CancelEvent = new ManualResetEventSlim(false);

        protected override void Init(IApp app)
        {
            base.Init(app);
            _runner = app.Require<IRunner>(false);
        }

        public int Run()
        {
            using (Log.Section("Run")) {
                // A Cancel that ran before Run leaves Cancelled here, so the runner is never
                // started.
                if (ReturnCode != RC.Success) {
                    return (int) ReturnCode;
                }

                ReturnCode = StartRunner() ? RC.Success : RC.StartError;
                if (ReturnCode != RC.Success) {
                    CancelRunner();
                }

                var finished = false;
                // Being a do-while, the wait runs once even after a start failure; the loop ends
                // when Finish reports true or when an error or cancel code is set.
                do {
                    finished = AwaitRunner();
                } while (ReturnCode == RC.Success && !finished);

                if (!CancelRunner()) {
                    ReturnCode = RC.StopError;
                }

                return (int) ReturnCode;
            }
        }

        protected bool StartRunner()
        {
            using (var log = Log.Section("StartRunner")) {
                try {
                    return _runner.Start();
                }
                catch (Exception ex) {
                    log.Write("Error", ex);
                    return false;
                }
            }
        }

        protected bool CancelRunner()
        {
            using (var log = Log.Section("Cancel")) {
                try {
                    return _runner.Cancel();
                }
                catch (Exception ex) {
                    log.Write("Error", ex);
                    return false;
                }
            }
        }

        protected bool AwaitRunner()
        {
            using (var log = Log.Section("AwaitRunner")) {
                var now = DateTime.Now + AwaitTimeout;
                var timeout = AwaitTimeout;
                bool result;
                try {
                    result = _runner.Finish(timeout);
                    if (!result) {
                        // Sleeps only the rest of the slot, so each call lasts about AwaitTimeout:
                        // with 10000 ms and Finish returning false after 4000 ms, it waits about
                        // 6000 ms more.
                        timeout = now - DateTime.Now;
                        if (timeout > TimeSpan.Zero)
                            CancelEvent.Wait(timeout);
                    }
                    return result;
                }
                catch (Exception ex) {
                    log.Write("Error", ex);
                    ReturnCode = RC.RunError;
                    return true;
                }
            }
        }

        public void Cancel()
        {
            using (Log.Section("Cancel")) {
                ReturnCode = RC.Cancelled;
                CancelRunner();
                CancelEvent.Set();
                AwaitRunner();
            }
        }
    }
}
