/*
 * Loads at most one job per run by asking the batch loader for a batch of one, then setting the
 * batch size to zero after the first fetch.
 */
using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    public class OneJobLoader : BatchJobLoader
    {
        public OneJobLoader(ILog log, ServiceConfig srv, IPersonalPrintingService clnt, IClientIdentity id)
            : base(log, srv, clnt, id)
        {
            BatchSize = 1;
        }

        public override Job GetJob()
        {
            var job = base.GetJob();
            // Zeroed after the first call, so every later call runs the base loader with a batch
            // size of zero instead of one.
            BatchSize = 0;
            return job;
        }
    }
}
