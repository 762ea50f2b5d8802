using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{

    /// <summary>
    /// Job loader which gets a batch of available jobs in a single request and queues them for processing
    /// </summary>
public class BatchJobLoader : IJobLoader
{
    private readonly ConvenientLogger _log;
    private IClientIdentity id;
    private IPersonalPrintingService clnt;
    private ServiceConfig srv;

    /// <summary>
    /// Queue of available jobs
    /// </summary>
    private Queue<Job> jobs;

    /// <summary>
    /// Number of jobs to ask for at once
    /// </summary>
    protected int BatchSize { get; set; }


    public BatchJobLoader(ILog log, ServiceConfig srv, IPersonalPrintingService clnt, IClientIdentity id)
    {
        _log = log.CreateFor<BatchJobLoader>(this);
        BatchSize = srv.MaxJobs;
        this.srv = srv;
        this.clnt = clnt;
        this.id = id;

        jobs = new Queue<Job>();
    }


    /// <summary>
    /// Get the next available job
    /// </summary>
    /// <returns></returns>
    /// <remarks>If there are no jobs queued,
    /// request up to <see cref="BatchSize"/> jobs at once and serve them one at a time</remarks>
    public virtual Job GetJob()
    {
        var q = GetQueue();

        if (q.Count > 0)
            return q.Dequeue();

        return null;
    }


    /// <summary>
    /// Get the job queue
    /// </summary>
    /// <returns></returns>
    /// <remarks>If the queue is empty, pull in up to <see cref="BatchSize"/> jobs</remarks>
    protected virtual Queue<Job> GetQueue()
    {
        // Refills only once the queue has drained, so each server request serves a whole batch
        // first. A BatchSize of zero or less never calls the server, and GetJob then returns null.
        if (jobs.Count == 0 && BatchSize > 0)
            GetJobs().Take(BatchSize).ToList().ForEach(jobs.Enqueue);

        return jobs;
    }


    /// <summary>
    /// Get a batch of jobs from the server
    /// </summary>
    /// <returns>A list of jobs available, up to a maximum of <see cref="BatchSize"/></returns>
    protected virtual IEnumerable<Job> GetJobs()
    {
        // The section is disposed only when the iterator finishes or is disposed, because GetJobs
        // is lazy and runs on first enumeration.
        using var ls = _log.Section("GetJobs");

        if (BatchSize > 0)
        {
            JobListResponse rsp;

            try
            {
                rsp = CallGetJobs();

                if (rsp == null)
                    throw new JobLoadingException("Null JobListResponse");

                if (rsp.Success)
                    ls.Write("Success", new { rsp.Jobs.Count });
                else
                {
                    ls.Write("Error", new { rsp.Jobs.Count, rsp.Return, rsp.ErrorText, rsp.OSError, rsp.OSErrorText });
                    throw new JobLoadingException(rsp);
                }
            }
            catch (JobLoadingException)
            {
                // Rethrown unchanged so that the general handler below does not wrap the exception
                // twice or log it twice.
                throw;
            }
            catch (Exception e)
            {
                ls.Write("Exception", e);
                // Other failures, including those from the service call itself, are wrapped so
                // that callers only need to catch JobLoadingException.
                throw new JobLoadingException(e);
            }

            // The jobs are yielded outside the try block because C# forbids yield return inside a
            // try that has a catch clause.
            foreach (var j in rsp.Jobs)
            {
                yield return j;
            }
        }
    }

    protected JobListResponse CallGetJobs()
    {
        // MaxJobs asks the server to limit the batch, and GetQueue still applies Take(BatchSize)
        // in case the server returns more.
        return clnt.Call(new JobListRequest()
        {
            Identity = id,
            LangId = srv.LangId,
            MaxJobs = BatchSize,
            PrinterId = srv.PrinterId,
            UserAgent = srv.UserAgent
        }).GetResult();
    }
}
}
