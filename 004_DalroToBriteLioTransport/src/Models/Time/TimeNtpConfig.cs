/*
 * NTP settings with one server checked as a DNS, IPv4 or IPv6 host (blank allowed), plus a server
 * list that is not checked.
 */
using System;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Time
{
    public class TimeNtpConfig : ModelBase
    {
        [HostName(Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 }, AllowNullOrWhitespace = true)]
        public string Server { get; set; }

        public string[] Servers { get; set; }
    }
}
