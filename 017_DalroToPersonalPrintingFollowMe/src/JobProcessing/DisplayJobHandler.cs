/*
 * Prints each job's id and file name to the console and always reports success, so a JobProcess
 * using it keeps loading jobs until its loader returns null.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;

namespace DalroTo.PersonalPrinting.FollowMe.JobProcessing
{
    public class DisplayJobHandler : IJobHandler
    {
        public static readonly IJobHandler Instance = new DisplayJobHandler();

        public bool HandleJob(Job job)
        {
            Console.WriteLine($"Job {job.Id}: {job.Filename}");
            return true;
        }
    }

}
