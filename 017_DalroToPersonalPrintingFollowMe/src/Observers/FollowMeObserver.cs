/*
 * Runs the observer's job processes on a task runner instead of the calling thread and allows only
 * one run per seat at a time. The seat name comes from the first action's target, a JobProcess. A
 * lock-guarded list records seats with a run in progress. A run that arrives while its seat is
 * listed is skipped, not queued. The seat is removed when the run ends, even if it throws, and
 * JobProcessingException is logged and swallowed.
 */
using System.Collections.Generic;
using System.Linq;
using DalroTo.Common.Logging;
using DalroTo.Common.Presence;
using DalroTo.Common.Tasks;
using DalroTo.PersonalPrinting.FollowMe.JobProcessing;
using DalroTo.PersonalPrinting.FollowMe.Setup;

namespace DalroTo.PersonalPrinting.FollowMe.Observers
{
    public class FollowMeObserver : PersonalPrintingObserver
    {

        private readonly ITaskRunner _taskrunner;
        private readonly ConvenientLogger _log;

        private object listLock = new object();
        private List<string> currentReader = new List<string>();

        public FollowMeObserver(ITaskRunner taskrunner, IFollowMeSetup config, ILog log)
            : base (config, log)
        {
            _log = ConvenientLogger.CreateFor<FollowMeObserver>(log, this);
            _taskrunner = taskrunner;
        }
        protected override void Execute(IEnumerable<System.Action> actions)
        {

            using (var ls = _log.Section(nameof(Execute)))
            {
                _taskrunner.Run(() =>
                {
                    using (var log = ls.Section("_taskrunner"))
                    {
                        // Needs at least one action whose delegate target is a JobProcess, as
                        // PersonalPrintingObserver.Start builds them from JobProcess.Run.
                        var reader = actions.Select(a => (JobProcess)a.Target).First().GetReaderName();

                        bool handled = false;
                        // Checking and adding in one lock keeps two concurrent runs for the same
                        // seat from both passing the check.
                        lock (listLock)
                        {
                            handled = currentReader.Contains(reader);
                            if (!handled)
                            {
                                currentReader.Add(reader);
                            }
                        }
                        if (handled)
                        {
                            log.Write("SkippedDueToConcurrency");
                            return;
                        }
                        try
                        {
                            base.Execute(actions);
                        }
                        catch (JobProcessingException e)
                        {
                            log.Write("IgnoringException", e);
                        }
                        finally
                        {
                            // Removal sits in finally so a thrown exception cannot leave the seat
                            // blocked for later arrivals.
                            lock (listLock)
                            {
                                currentReader.Remove(reader);
                            }
                        }
                    }
                });
            }
        }
    }
}
