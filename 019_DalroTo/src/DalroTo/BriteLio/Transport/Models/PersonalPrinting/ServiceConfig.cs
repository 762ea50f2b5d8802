/*
 * Holds the settings for one personal-printing server connection, with defaults set by property
 * initializers and constraints declared as attributes for validation.
 */
using System;
using ModelBase = DalroTo.BriteLio.Transport.Models.ModelBase;
using ValidateObject = DalroTo.BriteLio.Common.Attribute.Validation.ValidateObject;
using PrinterPpId = DalroTo.BriteLio.Common.Attribute.Validation.PrinterPpId;
using Uri = DalroTo.BriteLio.Common.Attribute.Validation.Uri;
using System.ComponentModel.DataAnnotations;


namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
    public class ServiceConfig : ModelBase
    {
        /// <summary>
        /// A fresh GUID string is generated for every new instance, so each config starts with a
        /// distinct id unless one is assigned.
        /// </summary>
        [Required] public string ConfigId { get; set; } = Guid.NewGuid().ToString();

        public string Comment { get; set; }

        /// <summary>
        /// The attribute is configured to accept only absolute URIs with a host and an http or
        /// https scheme; the default value meets all three.
        /// </summary>
        [Required]
        [Uri(Kind = UriKind.Absolute, RequireHost = true, Schemes = new[] {"http", "https"})]
        public string ServerUri { get; set; } = "https://tp-pp-server/";

        public string ServerCertificateThumbprint { get; set; }

        public string Pin { get; set; } = "change_me!";

        /// <summary>
        /// Zero and negative values fail with the given message key; the default of 1 is the lowest
        /// value allowed.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "ERROR_COPIES_TO_PRINT_INVALID")]
        public int CopiesToPrint { get; set; } = 1;

        /// <summary>
        /// Like CopiesToPrint, MaxJobs must be at least 1; the default is 10.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "ERROR_MAX_JOBS_INVALID")]
        public int MaxJobs { get; set; } = 10;

        public bool DeleteJobAfterPrinting { get; set; } = true;

        [PrinterPpId] public string PrinterId { get; set; } = "1";

        public string LangId { get; set; } = "en";

        public bool RequireProgress { get; set; } = true;

        public string UserAgent { get; set; } = "RenbeZo";

        public bool ValidateServerCertificate { get; set; } = true;
    }
}
