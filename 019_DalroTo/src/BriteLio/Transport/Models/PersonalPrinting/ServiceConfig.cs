using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting
{
    public class ServiceConfig : ModelBase
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string, so default configs get distinct ids.
        /// </summary>
        [Required]
        public string ConfigId { get; set; } = System.Guid.NewGuid().ToString();

        public string Comment { get; set; }

        [Required]
        [Uri(RequireHost = true, Schemes = new[] { "http", "https" }, Kind = System.UriKind.Absolute)]
        public string ServerUri { get; set; } = "https://tp-pp-server/";

        /// <summary>
        /// When this is empty, ConfigurationBackup skips the certificate lookup for this service.
        /// </summary>
        public string ServerCertificateThumbprint { get; set; }

        //S/v1 needs this to be nonempty. Deployment doesnt require it to be nonempty
        public string Pin { get; set; } = "change_me!";

        //copy fom S/v1 as this should always be 1 if it is not set
        [Range(1, Int32.MaxValue, ErrorMessage = "ERROR_COPIES_TO_PRINT_INVALID")]
        public int CopiesToPrint { get; set; } = 1;

        //copy fom S/v1 as this should always be true if it is not set
        public Boolean DeleteJobAfterPrinting { get; set; } = true;

        //copy fom S/v1 as this field is mandatory
        public string LangId { get; set; } = "en";

        // copied from S/v1 to set default value
        [Range(1, Int32.MaxValue, ErrorMessage = "ERROR_MAX_JOBS_INVALID")]
        public int MaxJobs { get; set; } = 10;

        /// <summary>
        /// This is a string checked by PrinterPpId, not the int id that PrinterConfig uses.
        /// PPReader copies it.
        /// </summary>
        [PrinterPpId]
        public string PrinterId { get; set; } = "1";

        //copy fom S/v1 as this should always be true if it is not set
        public Boolean RequireProgress { get; set; } = true;

        //copied from S/v1 to set default value
        public string UserAgent { get; set; } = "RenbeZo";

        //copy fom S/v1 as this should always be true if it is not set
        public Boolean ValidateServerCertificate { get; set; } = true;
    }
}
