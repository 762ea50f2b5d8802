using System;

namespace BriteLio.Transport.Models.PersonalPrinting
{
    /// <summary>
    /// Personal print job handling mode
    /// </summary>
    public enum JobHandlingMode
    {
        /// <summary>
        /// Print all jobs one by one
        /// </summary>
        OneByOne = 0,

        /// <summary>
        /// Print all jobs
        /// </summary>
        AllAtOnce = 1,

        /// <summary>
        /// Print while a user is present at the printer
        /// </summary>
        PrintWhilePresent = 2
    }

    /// <summary>
    /// Personal printing type.
    /// </summary>
    public enum PersonalPrintingType
    {
        /// <summary>
        /// Dalroto.
        /// </summary>
        DalroTo = 0,

        /// <summary>
        /// Ezeep.
        /// </summary>
        Ezeep = 1,
        PersonalPrinting = DalroTo,
        EzeepPull = Ezeep,
    }

    /// <summary>
    /// The personal printing server handling of multiple servers
    /// </summary>
    [Flags]
    public enum MultiServiceMode
    {
        /// <summary>Load balancing: choose a random service for each job</summary>
        LoadBalancing = 0,

        /// <summary>Stop on success: try each service until the job got submitted</summary>
        StopOnSuccess = 1,

        /// <summary>Try each server once if alive</summary>
        Sequential = 2,

        /// <summary>Client will try the first service, and the next services only on failover</summary>
        FailOver = 3,
        None = LoadBalancing
    }
}
