/*
 * Defines exceptions for job processing failures: a base type with a message and optional inner
 * exception, and two subclasses for failures loading the job list and handling a print job. The
 * subclasses' response-based constructors build the message from the response's status fields and
 * keep the response in a property, which stays null for the other constructors.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing;

[Serializable]
internal class JobLoadingException : JobProcessingException
{
    public JobLoadingException(Exception x) : base("Loading jobs failed.", x)
    {
    }
    protected JobLoadingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
    public JobLoadingException(string message) : base(message, null)
    {
    }
    /// <summary>
    /// Keeps the failed job list response so a catcher can read its fields beyond the formatted
    /// message.
    /// </summary>
    public JobLoadingException(JobListResponse joblist) : base(ResponseToString(joblist), null)
    {
        JobList = joblist;
    }

    private static string ResponseToString(JobListResponse joblist)
    {
        // An anonymous type's ToString lists each member as name = value inside braces, so the
        // message shows the job count and every error field.
        return $"Loading jobs failed: {new { JobCount = joblist.Jobs.Count, joblist.Return, joblist.ErrorText, joblist.OSError, joblist.OSErrorText }}";
    }

    /// <summary>
    /// Set only by the JobListResponse constructor; null otherwise.
    /// </summary>
    public JobListResponse? JobList { get; }
}

[Serializable]
internal class JobHandlingException : JobProcessingException
{
    public JobHandlingException(PrintJobResponse printresult) : base(ResponseToString(printresult), null)
    {
        PrintJob = printresult;
    }

    private static string ResponseToString(PrintJobResponse printresult)
    {
        return $"Handling jobs failed: {new { printresult.Finished, printresult.Return, printresult.ErrorText, printresult.OSError, printresult.OSErrorText }}";
    }

    public JobHandlingException(string message) : base(message, null)
    {
    }

    public JobHandlingException(Exception x) : base("Handling jobs failed.", x)
    {
    }

    protected JobHandlingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Set only by the PrintJobResponse constructor; null otherwise.
    /// </summary>
    public PrintJobResponse? PrintJob { get; }
}

[Serializable]
internal class JobProcessingException : Exception
{
    /// <summary>
    /// The message-only subclass constructors pass null here, leaving InnerException unset.
    /// </summary>
    public JobProcessingException(string message, Exception? innerException) : base(message, innerException)
    {
    }

    protected JobProcessingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}
