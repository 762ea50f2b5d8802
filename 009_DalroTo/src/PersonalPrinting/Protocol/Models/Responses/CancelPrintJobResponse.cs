/*
 * Response to a cancel request; it adds nothing to the status fields of ServerResponse.
 */
using DalroTo.PersonalPrinting.Protocol.Models.Structures;
using DalroTo.PersonalPrinting.Protocol.Models.Enums;

namespace DalroTo.PersonalPrinting.Protocol.Models.Responses {
    public class CancelPrintJobResponse : ServerResponse {
        public CancelPrintJobResponse()
            : base() { }
    }
}
