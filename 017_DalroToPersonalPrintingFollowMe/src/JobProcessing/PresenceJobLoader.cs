/*
 * Makes batch loading depend on the user still being at the seat. Before each queue fill it asks
 * the observer. If the observer has stopped, it returns an empty queue. If the user has left, it
 * sets BatchSize to zero and trims the queue the base loader returns to its first job.
 */
using System.Collections.Generic;
using DalroTo.Common.Logging;
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    public class PresenceJobLoader : BatchJobLoader
    {
        private IUserPresenceObserver observer;
        private IUserPresence presence;

        private readonly ConvenientLogger _log;

        public PresenceJobLoader(IUserPresenceObserver observer, IUserPresence presence, ILog log, ServiceConfig srv, IPersonalPrintingService clnt, IClientIdentity id) : base(log, srv, clnt, id)
        {
            _log = ConvenientLogger.CreateFor<PresenceJobLoader>(log, this);
            this.observer = observer;
            this.presence = presence;
        }

        protected override Queue<Job> GetQueue()
        {
            using var log = _log.Section(nameof(GetQueue));
            var alive = observer.IsAlive;
            // IsPresent is asked only while the observer is alive, because a stopped observer has
            // already been handled by the early return below.
            var present = alive && observer.IsPresent(presence);
            if (!alive)
            {
                log.Write("NotAlive");
                return new Queue<Job>();
            }
            if (!present)
            {
                log.Write("Gone");
                BatchSize = 0;
            }
            var queue = base.GetQueue();
            // With the user gone, only the head job survives, so at most one more job comes from
            // this fill; for example, a queue of 3 jobs becomes a queue of 1.
            if (queue.Count > 1 && !present)
            {
                log.Write("DoJustOne");
                var job = queue.Dequeue();
                queue.Clear();
                queue.Enqueue(job);
            }
            return queue;
        }

    }
}
