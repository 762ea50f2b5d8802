/*
 * Deletes a held job on the personal printing server by sending a delete request for the job's
 * file name, with this client's identity and the language and user agent of one service
 * configuration, and reports whether the server accepted it.
 */
using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    public class DeleteJobHandler : IJobHandler
    {
        private IPersonalPrintingService clnt;
        private ConvenientLogger _log;
        private IClientIdentity id;
        private ServiceConfig srv;

        public DeleteJobHandler(ILog log, ServiceConfig srv, IPersonalPrintingService clnt, IClientIdentity identity)
        {
            _log = ConvenientLogger.CreateFor<DeleteJobHandler>(log, this);
            this.srv = srv;
            this.clnt = clnt;
            this.id = identity;
        }

        public bool HandleJob(Job job)
        {
            using var log = _log.Section(nameof(HandleJob));
            log.Write("Deleting", new { job.Id, job.Filename, job.DisplayName });

            DeleteJobResponse response = clnt
                .Call(new DeleteJobRequest
                {
                    Identity = id,
                    JobName = job.Filename,
                    LangId = srv.LangId,
                    UserAgent = srv.UserAgent,
                })
                .GetResult();
            // When this is a JobProcess handler, returning false ends that process's loop and logs
            // the job as failed, so later jobs are not loaded.
            log.Write("Deleted", response.Success);

            return response.Success;
        }
    }
}
