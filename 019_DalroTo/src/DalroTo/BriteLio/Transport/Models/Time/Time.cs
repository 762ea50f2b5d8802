/*
 * Groups NTP and system time settings; both parts are required and validated as nested objects.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Time
{
    internal class TimeConfig : ModelBase
    {
        [ExtRequired, ValidateObject]
        public TimeNtpConfig Ntp { get; set; }

        [ExtRequired, ValidateObject]
        public TimeSysConfig Sys { get; set; }
    }

    public class TimeNtpConfig : ModelBase
    {
        /// <summary>
        /// Server may be blank; otherwise it must be a DNS name, IPv4 or IPv6 address.
        /// </summary>
        [HostName(Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 }, AllowNullOrWhitespace = true)]
        public string Server { get; set; }

        public string[] Servers { get; set; }
    }

    public class TimeSysConfig : ModelBase
    {
        public DateTime? Time { get; set; }
    }
}
