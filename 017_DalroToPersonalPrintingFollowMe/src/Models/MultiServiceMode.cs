using System;

namespace DalroTo.PersonalPrinting.FollowMe.Models
{
    /// <summary>
    /// Behavioural configuration for handling multiple servers in a Follow Me environment
    /// </summary>
    [Flags]
	public enum MultiServiceMode
	{
        /// <summary>
        /// This will use all available servers to check for jobs to print, in priority order.
        /// When a server complete response is received, a new connection to the first server is initiated.
        ///
        /// For example, if you have 2 servers, server 1 will *first* be called,
        /// then server 2 if the first call fails.
        ///
        /// If the call succeeds, then the process starts again from server 1, and so on.
        /// The calling class will not process the presence change or loop until neither server returns any jobs.
        ///
        /// This behaviour can be disabled by unsetting the StopOnSuccess mode flag.
        /// </summary>
		LoadBalancing = 0,

        /// <summary>
        /// Instructs any multi-server processing mode to stop scanning servers when a server response
        /// without a failure is received (relates to the Success property on the response object)
        ///
        /// For example, without this rule, a "jobs available" response will immediately move to the next server.
        /// Without this rule, there would be no difference between LoadBalancing and Sequential mode.
        /// </summary>
        StopOnSuccess = 1,

        /// <summary>
        /// Attempt to process jobs on each server in turn before checking the user presence again
        /// </summary>
		Sequential = 2,

        /// <summary>
        /// Use servers in order until the first success response is received from any one server.
        /// </summary>
		FailOver = 3
	}
}
