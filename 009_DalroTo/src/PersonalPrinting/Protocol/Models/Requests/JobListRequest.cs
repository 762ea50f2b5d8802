/*
 * Request tagged GetJobList that turns its typed settings into the string parameters Printer,
 * MaxEntries and ShowPutOnHoldJobs. An empty string stands for "not given", so the constructor's
 * -1 values leave the printer as "-1" and the limit empty.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    [Description("GetJobList")]
    public class JobListRequest : AuthenticatedRequest {
        public JobListRequest()
            : base() {
            // Int32 -1 is stored as the string "-1", and PrinterId reads it back as int -1.
            this.PrinterId = -1;
            this.MaxJobs = -1;
        }

        [XParameter]
        [Description("Printer")]
        internal String Printer { get; private set; }
        public object PrinterId {
            get {
                Int32 i32;
                // A numeric Printer reads back as an int and anything else as the raw string; for
                // example "5" gives 5, while "lab" stays "lab".
                if (Int32.TryParse(Printer, out i32)) return i32;
                else return Printer;
            }
            set {
                // Only an exact String or Int32 is accepted, so a long is rejected and null throws
                // from GetType.
                if(value.GetType() == typeof(System.String)) {
                    this.Printer = (String)value;
                    return;
                }
                if(value.GetType() == typeof(System.Int32)) {
                    this.Printer = Convert.ToString(value);
                    return;
                }
                throw new InvalidCastException("PrinterId must be int or string");
            }
        }

        [XParameter]
        [Description("MaxEntries")]
        internal String MaxEntries { get { return (MaxJobs < 0) ? String.Empty : Convert.ToString(this.MaxJobs); } }
        
        [XParameter]
        [Description("ShowPutOnHoldJobs")]
        internal String ShowPutOnHoldJobs {
            get {
                // Null means the filter is not sent as a value; true maps to "1" and false to "0".
                if (this.ShowHoldedJobs.HasValue) {
                    if (this.ShowHoldedJobs.Value == false) {
                        return "0";
                    }
                    else {
                        return "1";
                    }
                }
                return String.Empty;
            }
        }

        public Int32? MaxJobs { get; set; }
        public bool? ShowHoldedJobs { get; set; }
    }
}
