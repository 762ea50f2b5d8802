/*
 * The system time, or null when none is given.
 */
using System;

namespace DalroTo.BriteLio.Transport.Models.Time
{
    public class TimeSysConfig : ModelBase
    {
        public DateTime? Time { get; set; }
    }
}
