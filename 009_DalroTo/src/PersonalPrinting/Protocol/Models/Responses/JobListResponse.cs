/*
 * Response holding the listed jobs and a Visible flag, which also takes part in its error
 * reporting.
 */
using System.Collections.ObjectModel;
using DalroTo.PersonalPrinting.Protocol.Models.Structures;
using DalroTo.PersonalPrinting.Protocol.Models.Enums;

namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public class JobListResponse : ServerResponse {
        public override string ErrorText {
            get {
                string result = base.ErrorText;
                // Extends the base check. When there is no other error text and Visible was never
                // set, it reports the invalid-header message for the Visible header, which makes
                // Success false.
                if (result == null && !Visible.HasValue) result = string.Format(ERROR_INVALID_HEADER, LibUtils.GetDescription(ExtHttpHeader.Visible));
                return result;
            }
            set {
                base.ErrorText = value;
            }
        }
        public Collection<Job> Jobs { get; private set; }
        public bool? Visible { get; set; }

        public JobListResponse()
            : base() {
                Jobs = new Collection<Job>();
        }
    }
}
