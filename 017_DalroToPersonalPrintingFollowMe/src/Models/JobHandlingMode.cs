namespace DalroTo.PersonalPrinting.FollowMe.Models
{
    /// <summary>
    /// Processing behaviours supported by Follow Me
    /// </summary>
	public enum JobHandlingMode
    {
        /// <summary>
        /// Submit a job request to the service and wait for a response, then repeat
        /// </summary>
        /// <remarks>
        /// Use this method if your implementation, such as a serverless function, supports an explicit "request" mechanism.
        /// This is the best method to use for catching up with print jobs queued while your user was away
        ///</remarks>
        OneByOne = 0,

        /// <summary>
        /// Submit a job request to retrieve all queued jobs, process them all and wait for completion
        /// </summary>
        /// <remarks>
        /// Use this method if your implementation does not support a start/stop mechanic for controlling job printing.
        /// This will attempt to download and print all jobs, as fast as possible.
        /// </remarks>
        AllAtOnce = 1,

        /// <summary>
        /// Repeatedly request individual jobs while the user is present. When not present, report to the server.
        /// </summary>
        /// <remarks>
        /// Use this method if you wish your implementation to be presence aware - e.g. when launched when the user logs in.
        /// This will repeatedly loop - while the user is present - and while idle or in the background.
        /// Whilst attempting to retrieve jobs, however, the user presence will be checked first.
        ///
        /// When the user leaves, this will <b>also</b> notify Follow Me so that the device or location can be updated.
        /// </remarks>
        PrintWhilePresent = 2,
    }
}
