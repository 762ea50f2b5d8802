/*
 * Describes the device itself: its hostname, free-text comments and location, and its MAC address.
 * Only Hostname is validated. It must match the pattern and also parse as a DNS host name, and the
 * two checks report separate error keys.
 */
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Network
{
    public class ConfigDesc : ModelBase
    {
        // https://en.wikipedia.org/wiki/Hostname#Restrictions_on_valid_host_names
        [ExtRegularExpression("(^[a-zA-Z0-9]$)|(^[a-zA-Z0-9][a-zA-Z0-9\\.-]{0,62}[a-zA-Z0-9]$)",
                                 AllowNullOrWhitespace = true,
                                 ErrorMessage = "ERROR_HOSTNAME_INVALID_1")]
        [HostName(Types = new[] { System.UriHostNameType.Dns },
                  AllowNullOrWhitespace = false,
                  ErrorMessage = "ERROR_HOSTNAME_INVALID_2")]
        public string Hostname { get; set; } = "MibeZa";

        public string Comments { get; set; }

        public string Location { get; set; }

        public string MAC { get; set; }
    }
}
