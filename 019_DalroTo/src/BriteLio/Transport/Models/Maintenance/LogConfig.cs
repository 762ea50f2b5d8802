/*
 * Logging settings: verbosity, an optional remote syslog target, and a token with an expiry time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Maintenance
{
    public class LogConfig : ModelBase
    {
        public LogVerbosity Verbosity { get; set; } = LogVerbosity.Info;

        [Uri(AllowEmpty = true, Schemes = new[] { "tcp", "udp" }, RequireHost = true, Kind = System.UriKind.Absolute)]
        public string RemoteSyslogAddress { get; set; }

        [MaxLength(10000)]
        public string RemoteLoggingToken { get; set; }

        public DateTime RemoteLoggingValidUntil { get; set; }
    }
}
