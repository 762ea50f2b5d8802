using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    /// <summary>
    /// Handles specified jobs
    /// </summary>
	public interface IJobHandler
    {
        /// <summary>
        /// Handle or apply processing to a print job as required
        /// </summary>
        /// <param name="job">Job to handle</param>
        /// <returns>true if job successfully handled, false if failed (may or may not be logged due to failure)</returns>
        bool HandleJob(Job job);
    }
}
