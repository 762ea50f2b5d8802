using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    /// <summary>
    /// Loads one batch of up to MaxJobs jobs and then asks for no more, so a listing shows each held
    /// job once.
    /// </summary>
    public class ListJobLoader : OneJobLoader
    {
        public ListJobLoader(ILog log, ServiceConfig srv, IPersonalPrintingService clnt, IClientIdentity id)
            : base(log, srv, clnt, id)
        {
            BatchSize = srv.MaxJobs;
        }
    }
}
