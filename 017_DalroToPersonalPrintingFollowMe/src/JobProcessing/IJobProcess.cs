namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    /// <summary>
    /// Job processing subsystem; provides a mechanism to retrieve and process jobs
    /// </summary>
	public interface IJobProcess
	{
        /// <summary>
        /// Apply a Job Loader to the processor, to request the next job to be processed
        /// </summary>
        /// <param name="jobLoader">Job loader implementation to use</param>
        void UseJobLoader(IJobLoader jobLoader);

        /// <summary>
        /// Apply a Job Handler to the processor, to deal with an individual job
        /// </summary>
        /// <param name="jobHandler">Job handler implementation to use</param>
        void UseJobHandler(IJobHandler jobHandler);

        /// <summary>
        /// Run the job processor using the configured Job Loader and Job Handler
        /// </summary>
        void Run();
	}
}
