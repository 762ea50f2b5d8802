/*
 * Supplies no jobs: GetJob returns null at once, so a JobProcess using this default loader ends
 * its run immediately.
 */
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    public class EmptyJobLoader : IJobLoader
    {
        public static readonly IJobLoader Instance = new EmptyJobLoader();

        public Job GetJob()
        {
            return null;
        }
    }
}
