/*
 * Tracks which user sits at each seat and, when a user arrives, builds and runs one job process
 * for each configuration the setup returns for that presence. SeatedPresence maps seat names to
 * the latest presence, where null or a missing entry means nobody is there. Arrived and Gone write
 * it and IsPresent reads it, each under a lock on the dictionary. Prepare gives each process the
 * setup's service client and identity and picks its loader from the seat's JobHandlingMode, or a
 * listing loader when ListOnly is set. Stop only clears IsAlive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.Common.Logging;
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.JobProcessing;
using DalroTo.PersonalPrinting.FollowMe.Setup;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;

namespace DalroTo.PersonalPrinting.FollowMe.Observers
{
    public class PersonalPrintingObserver : IUserPresenceObserver
    {
        protected readonly IFollowMeSetup setup;
        private readonly ConvenientLogger _log;

        /// <summary>
        /// Keyed by seat name, with an empty string for a presence without a seat; a null value
        /// marks a seat whose user has left.
        /// </summary>
        protected readonly IDictionary<string, IUserPresence>
            SeatedPresence = new Dictionary<string, IUserPresence>();
        ///<inheritdoc />
        public virtual bool IsAlive { get; private set; } = true;

        /// <summary>
        /// Lists the held jobs with the process's default DisplayJobHandler instead of printing them.
        /// </summary>
        public bool ListOnly { get; set; }

        public PersonalPrintingObserver(IFollowMeSetup setup, ILog log)
        {
            this.setup = setup;
            _log = ConvenientLogger.CreateFor<PersonalPrintingObserver>(log, this);
        }
        ///<inheritdoc />
        public virtual bool IsPresent(IUserPresence presence)
        {
            using var log = _log.Section(nameof(IsPresent));

            log.Write("Presence", presence);
            if (!IsAlive)
            {
                log.Write("NotAlive");
                return false;
            }

            // The stored presence for the same seat replaces the argument; for an unknown seat
            // TryGetValue sets it to null, so a presence never passed to Arrived counts as absent.
            lock (SeatedPresence)
            {
                //IdentityPresence by SeatId
                SeatedPresence.TryGetValue(presence?.Seat?.Name ?? string.Empty, out presence);
            }

            // Present means the stored presence has an identity; a seat cleared by Gone holds null
            // and gives false.
            var present = presence?.Identity != null;
            log.Write("Present", present);
            return present;
        }

        ///<inheritdoc />
        public virtual void Gone(IUserPresence presence)
        {
            using var log = _log.Section(nameof(Gone));
            log.Write("Presence", presence);
            lock (SeatedPresence)
            {
                // The entry is set to null rather than removed, so IsPresent still finds the seat
                // but reports it empty.
                SeatedPresence[presence?.Seat?.Name ?? string.Empty] = null;
            }
        }
        ///<inheritdoc />
        public virtual void Arrived(IUserPresence presence)
        {
            using var log = _log.Section(nameof(Arrived));
            log.Write("Presence", presence);
            lock (SeatedPresence)
            {
                SeatedPresence[presence?.Seat?.Name ?? string.Empty] = presence;
            }

            // The presence is recorded even after Stop, but processing starts only while alive.
            if (IsAlive)
                Start(presence);
        }
        protected virtual void Start(IUserPresence presence)
        {
            using var log = _log.Section(nameof(Start));
            log.Write("Presence", presence);

            // Prepare is lazy, so setup calls and process creation happen one configuration at a
            // time as Execute enumerates the actions.
            if (presence != null)
            {
                Execute(Prepare(presence)
                    .Select(p => (Action)p.Run)
                );

            }
        }

        protected virtual IJobProcess CreateProcess(IUserPresence presence)
        {
            // Seat.Name becomes the reader name that FollowMeObserver uses to keep runs for one
            // seat from overlapping.
            return new JobProcess(_log, presence.Seat.Name);
        }

        protected virtual IEnumerable<IJobProcess> Prepare(IUserPresence presence)
        {
            using var ls = _log.Section(nameof(Prepare));
            var presenceConfigs = setup.GetConfigurations(presence);
            foreach (var config in presenceConfigs)
            {
                // Single throws unless the configuration holds exactly one service config.
                var srv = config.ServiceConfigs.Single();
                var clnt = setup.GetService(config, srv);
                var id = setup.GetId(config, srv);
                ls.Write("Identity", id);
                var job = CreateProcess(presence);
                // In list mode no handler is attached, so the process keeps its default
                // DisplayJobHandler and RealPrintJobHandler is never set.
                if (ListOnly)
                {
                    job.UseJobLoader(new ListJobLoader(_log, srv, clnt, id));
                    yield return job;
                    continue;
                }
                job.UseJobHandler(new RealPrintJobHandler(_log, srv, clnt, id));
                switch (config.SeatConfig.JobHandlingMode)
                {
                    case Models.JobHandlingMode.OneByOne:
                        job.UseJobLoader(new OneJobLoader(_log, srv, clnt, id));
                        break;
                    case Models.JobHandlingMode.AllAtOnce:
                        job.UseJobLoader(
                            new BatchJobLoader(_log, srv, clnt, id));
                        break;
                    // Receives this observer and the configuration's presence so the loader can
                    // check IsAlive and IsPresent before each queue fill.
                    case Models.JobHandlingMode.PrintWhilePresent:
                        job.UseJobLoader(
                            new PresenceJobLoader(this, config.Presence, _log, srv, clnt, id));
                        break;
                    default:
                        // Because processes are built lazily, an unknown mode throws only when
                        // enumeration reaches this configuration, after earlier processes may
                        // already have run.
                        throw new NotSupportedException();
                }
                yield return job;
            }
        }
        
        /// <summary>
        /// Runs the actions in order on the calling thread; FollowMeObserver overrides this to run
        /// them on a task runner.
        /// </summary>
        protected virtual void Execute(IEnumerable<Action> actions)
        {
            using var log = _log.Section(nameof(Execute));
            var count = 0;
            foreach (var action in actions)
            {
                log.Write("Action", count++);
                action();
            }
        }
        ///<inheritdoc />
        public void Stop()
        {
            _log.Write("Stop");
            // Running processes are not interrupted; later arrivals start nothing, IsPresent
            // returns false, and PresenceJobLoader returns an empty queue on its next fill.
            IsAlive = false;
        }
    }
}
