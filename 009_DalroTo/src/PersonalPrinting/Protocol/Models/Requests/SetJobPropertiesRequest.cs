/*
 * Request tagged SetJobProperties that exposes Job together with optional PutOnHold and
 * ModifiedDate parameters. Each optional parameter is an empty string when its nullable source is
 * null.
 */
using System;
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    [Description("SetJobProperties")]
    public class SetJobPropertiesRequest : AuthenticatedRequest {
        [XParameter]
        [Description("PutOnHold")]
        internal String PutOnHold {
            get {
                if (this.PauseJob.HasValue) {
                    if (!PauseJob.Value) return "0";
                    else return "1";
                }
                return String.Empty;
            }
        }

        [XParameter]
        [Description("ModifiedDate")]
        internal String ModifiedDate {
            get {
                if (this.CurrentDate.HasValue) {
                    // FromDateTimeToUnix gives whole seconds since 1970 UTC; for example, one hour
                    // after the origin yields "3600".
                    return LibUtils.FromDateTimeToUnix(CurrentDate.Value).ToString();
                }
                return String.Empty;
            }
        }

        [XParameter]
        [Description("Job")]
        public string JobName { get; set; }
        public bool? PauseJob { get; set; }
        public DateTime? CurrentDate { get; set; }
    }
}
