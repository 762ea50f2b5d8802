/*
 * Request tagged PrintJob whose public settings produce the string parameters Copies, Delete, Job,
 * Printer and Progress. The constructor defaults to printer -1, one copy, deleting the job after
 * printing and reporting progress. Only JobName is set directly as a string. The other values are
 * converted when their parameter property is read.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    [Description("PrintJob")]
    public class PrintJobRequest : AuthenticatedRequest {
        public PrintJobRequest()
            : base() {
                this.PrinterId = -1;
                this.CopiesToPrint = 1;
                this.DeleteJobAfterPrinting = true;
                this.ProgressRequired = true;
        }

        [XParameter]
        [Description("Copies")]
        internal String Copies { get { return (CopiesToPrint < 0) ? String.Empty : Convert.ToString(CopiesToPrint); } }

        [XParameter]
        [Description("Delete")]
        internal String DeleteJob { get { return (DeleteJobAfterPrinting) ? "1" : "0"; } }

        [XParameter]
        [Description("Job")]
        public String JobName { get; set; }

        [XParameter]
        [Description("Printer")]
        internal String Printer { get; private set; }
        public object PrinterId {
            get {
                Int32 i32;
                // "3" reads back as int 3, and a non-numeric name is returned as that string.
                if(Int32.TryParse(Printer, out i32)) return i32;
                else return Printer;
            }
            set {
                // Only an exact String or Int32 is accepted; any other type throws
                // InvalidCastException, and null throws from GetType.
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
        [Description("Progress")]
        internal String Progress { get { return (ProgressRequired) ? "1" : "0"; } }

        public int CopiesToPrint { get; set; }
        public bool DeleteJobAfterPrinting { get; set; }
        public bool ProgressRequired { get; set; }
    }
}
