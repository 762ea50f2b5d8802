/*
 * Describes the device with a validated hostname and free-text comments, location and MAC fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Network
{
    public class ConfigDesc : ModelBase
    {
        /// <summary>
        /// The pattern accepts one alphanumeric character, or 2 to 64 characters that start and end
        /// alphanumeric with dots or hyphens in between. "-a" fails with ERROR_HOSTNAME_INVALID_1.
        /// The HostName check does not allow blank values.
        /// </summary>
        [ExtRegularExpression(@"(^[a-zA-Z0-9]$)|(^[a-zA-Z0-9][a-zA-Z0-9\.-]{0,62}[a-zA-Z0-9]$)", AllowNullOrWhitespace = true, ErrorMessage = "ERROR_HOSTNAME_INVALID_1")]
        [HostName(Types = new[] { UriHostNameType.Dns }, AllowNullOrWhitespace = false, ErrorMessage = "ERROR_HOSTNAME_INVALID_2")]
        public string Hostname { get; set; } = "MibeZa";

        public string Comments { get; set; }
        public string Location { get; set; }
        public string MAC { get; set; }
    }
}
