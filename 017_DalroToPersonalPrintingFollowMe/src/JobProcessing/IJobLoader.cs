using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    /// <summary>
    /// Provide jobs to be processed
    /// </summary>
	public interface IJobLoader
	{
		/// <summary>
		/// Get the next available job to be processed, or null if no jobs queued
		/// </summary>
		/// <returns></returns>
		Job GetJob();
	}
}
