/*
 * Holds logging settings: an optional remote syslog endpoint, a token with its expiry, and the
 * local verbosity, which defaults to Info.
 */
using BriteLio.Common;
using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// A syslog address, if given, must be an absolute tcp or udp URI with a host.
    /// </summary>
    public class LogConfig : ModelBase
    {
        /// <summary />
        [Uri(AllowEmpty = true, Kind = System.UriKind.Absolute, Schemes = new[] { "tcp", "udp" }, RequireHost = true)]
        public string RemoteSyslogAddress { get; set; }

        /// <summary />
        [MaxLength(10000)]
        public string RemoteLoggingToken { get; set; }

        /// <summary />
        public DateTime RemoteLoggingValidUntil { get; set; }

        /// <summary />
        public LogVerbosity Verbosity { get; set; } = LogVerbosity.Info;
    }
}
