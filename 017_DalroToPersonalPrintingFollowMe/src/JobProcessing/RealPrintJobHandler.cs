/*
 * Prints one job by sending a print request built from the service configuration and client
 * identity, then logs the server's progress messages and outcome. HandleJob passes the job's
 * filename to CallPrintJob and writes each progress message. Null responses, error responses and
 * other exceptions all end as JobHandlingException.
 */
using System;
using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{

    /// <summary>
    /// Job handler which connects to the server and prints a single job
    /// </summary>
public class RealPrintJobHandler : IJobHandler
{
    private readonly ConvenientLogger _log;
    private IClientIdentity id;
    private IPersonalPrintingService clnt;
    private ServiceConfig srv;

    public RealPrintJobHandler(ILog log, ServiceConfig srv, IPersonalPrintingService clnt, IClientIdentity id)
    {
        _log = log.CreateFor<RealPrintJobHandler>(this);
        this.srv = srv;
        this.clnt = clnt;
        this.id = id;
    }

    /// <summary>
    /// Handle a single job, and print it
    /// </summary>
    /// <param name="job"></param>
    /// <returns>Returns true if the server responded with a success and the job finished printing</returns>
    public bool HandleJob(Job job)
    {
        using var ls = _log.Section("HandleJob");

        ls.Write("Printing", new { job.Id, job.Filename, job.DisplayName });

        try
        {
            // The response is disposed when the try block exits, after its progress, status and
            // error fields have been read.
            using var rsp = CallPrintJob(job.Filename);

            if (rsp == null)
                throw new JobHandlingException("Null PrintJobResponse");

            foreach (var msg in rsp.Progress)
                ls.Write("Progress", msg);

            if (rsp.Success)
                ls.Write("Success", new { rsp.Finished });
            else
            {
                ls.Write("Error", new { rsp.Finished, rsp.Return, rsp.ErrorText, rsp.OSError, rsp.OSErrorText });
                // The error details are logged before the response is wrapped in the exception.
                throw new JobHandlingException(rsp);
            }

            // This is reached only when Success is true, so HandleJob never returns false.
            return rsp.Success;
        }
        catch (JobHandlingException)
        {
            // Rethrown unchanged so the general catch below does not wrap it a second time.
            throw;
        }
        catch (Exception e)
        {
            ls.Write("Exception", e);
            // Other exceptions are logged, then wrapped so callers need to catch only
            // JobHandlingException.
            throw new JobHandlingException(e);
        }
    }

    private PrintJobResponse CallPrintJob(string filename)
    {
        // The job's filename is sent as the job name.
        return clnt.Call(new PrintJobRequest()
        {
            Identity = id,
            DeleteJobAfterPrinting = srv.DeleteJobAfterPrinting,
            CopiesToPrint = srv.CopiesToPrint,
            JobName = filename,
            ProgressRequired = srv.RequireProgress,
            PrinterId = srv.PrinterId,
            LangId = srv.LangId,
            UserAgent = srv.UserAgent
        }).GetResult();
    }
}
}
