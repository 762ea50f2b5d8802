using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    /// <summary>
    /// Pull printing settings: a server URI that must be an absolute http or https address with a
    /// host, a password in plain and encrypted form, and a job mode.
    /// </summary>
    public class PullPrintingConfig : ModelBase
    {
        [Uri(RequireHost = true, Schemes = new[] { "http", "https" }, Kind = System.UriKind.Absolute)]
        public String Uri { get; set; } = "https://pp2.ezeep.com/";

        public string Password { get; set; }

        public byte[] PasswordEncrypted { get; set; }

        public JobHandlingMode JobMode { get; set; }
    }
}
