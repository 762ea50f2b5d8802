/*
 * Request tagged CancelPrintJob that keeps the process id as the ProcId string parameter.
 * ProcessId converts that string to and from Int64, so an unset ProcId reads as 0.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    [Description("CancelPrintJob")]
    public class CancelPrintJobRequest : AuthenticatedRequest {
        [XParameter]
        [Description("ProcId")]
        internal String ProcId { get; private set; }

        public Int64 ProcessId {
            get {
                return Convert.ToInt64(this.ProcId);
            }
            set {
                this.ProcId = Convert.ToString(value);
            }
        }
    }
}
