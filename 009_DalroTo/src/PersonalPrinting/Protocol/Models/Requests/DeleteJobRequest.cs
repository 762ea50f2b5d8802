/*
 * Authenticated request tagged DeleteJob; its only parameter, Job, names the job.
 */
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    [Description("DeleteJob")]
    public class DeleteJobRequest : AuthenticatedRequest {
        [XParameter]
        [Description("Job")]
        public string JobName { get; set; }
    }
}
