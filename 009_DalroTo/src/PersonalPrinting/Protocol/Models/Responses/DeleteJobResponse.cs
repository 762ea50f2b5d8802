/*
 * Response to a delete request, with only the status fields of ServerResponse.
 */
namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public class DeleteJobResponse : ServerResponse {
        public DeleteJobResponse()
            : base() { }
    }
}
