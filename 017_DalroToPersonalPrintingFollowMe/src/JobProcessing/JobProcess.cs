/*
 * Runs one job pass for a seat by pulling jobs from a loader and giving each to a handler until
 * the loader returns null or the handler returns false. The loader and handler start as shared
 * defaults that load nothing and print to the console, and are replaced through UseJobLoader and
 * UseJobHandler before Run is called.
 */
using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    public class JobProcess : IJobProcess
    {
        private IJobHandler jobHandler = DisplayJobHandler.Instance;
        private IJobLoader jobLoader = EmptyJobLoader.Instance;
        private readonly ConvenientLogger _log;
        /// <summary>
        /// Seat name passed in by the observer; FollowMeObserver reads it through GetReaderName to
        /// allow one run per seat at a time.
        /// </summary>
        private readonly string _reader;

        public JobProcess(ILog log, string reader)
        {
            _log = ConvenientLogger.CreateFor<JobProcess>(log, this);
            _reader = reader;
        }
        public virtual void Run()
        {
            using var log = _log.Section(nameof(Run));

            Job job;
            do
            {
                job = jobLoader.GetJob();
                if (job == null)
                {
                    log.Write("Done");
                    return;
                }
                log.Write("Job", new { job.Id, job.Filename });
            } while (jobHandler.HandleJob(job));

            // Reached only when the handler returned false; the failing job is logged and no
            // further jobs are loaded.
            log.Write("Failed", new { job.Id, job.Filename });
        }

        public virtual void UseJobHandler(IJobHandler jobHandler)
        {
            this.jobHandler = jobHandler;
        }

        public virtual void UseJobLoader(IJobLoader jobLoader)
        {
            this.jobLoader = jobLoader;
        }

        public string GetReaderName()
        {
            return this._reader;
        }
    }
}
