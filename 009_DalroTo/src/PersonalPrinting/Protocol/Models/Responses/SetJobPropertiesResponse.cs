/*
 * Response to a job-properties request, with only the status fields of ServerResponse.
 */
namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public class SetJobPropertiesResponse : ServerResponse {
        public SetJobPropertiesResponse()
            : base() { }
    }
}
