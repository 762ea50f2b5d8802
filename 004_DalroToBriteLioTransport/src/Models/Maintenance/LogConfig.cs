/*
 * Holds logging settings: a verbosity level that defaults to Info and an optional remote syslog
 * target.
 */
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Maintenance
{
    public class LogConfig : ModelBase
    {
        public LogVerbosity Verbosity { get; set; } = LogVerbosity.Info;

        [Uri(AllowEmpty = true, Kind = System.UriKind.Absolute, RequireHost = true, Schemes = new[] { "tcp", "udp" })]
        public string RemoteSyslogAddress { get; set; }
    }
}
