/*
 * Describes one personal printing server connection. It covers the endpoint, credentials, printer
 * id, job limits, language and user agent, progress and deletion flags, and certificate checking.
 * Every property has a usable default except Comment and ServerCertificateThumbprint.
 * ConfigurationBackup requires any non-blank ServerCertificateThumbprint to appear in its
 * certificate list. PPReader and PPsettings copy their values from this class.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Common.Extension;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
    public class ServiceConfig : ModelBase
    {
        [Required]
        public string ConfigId { get; set; } = Guid.NewGuid().ToString();

        [Required]
        [UriAttribute(Kind = UriKind.Absolute, RequireHost = true, Schemes = new[] { System.Uri.UriSchemeHttp, System.Uri.UriSchemeHttps })]
        public string ServerUri { get; set; } = "https://tp-pp-server/";

        public string Comment { get; set; }

        public string Pin { get; set; } = "change_me!";

        [PrinterPpId()]
        public string PrinterId { get; set; } = "1";

        /// <summary>
        /// Zero and negative values fail validation, while 1 is the smallest valid value.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "ERROR_MAX_JOBS_INVALID")]
        public int MaxJobs { get; set; } = 10;

        [Range(1, int.MaxValue, ErrorMessage = "ERROR_COPIES_TO_PRINT_INVALID")]
        public int CopiesToPrint { get; set; } = 1;

        public string LangId { get; set; } = "en";

        public string UserAgent { get; set; } = "RenbeZo";

        public bool RequireProgress { get; set; } = true;
        
        public bool DeleteJobAfterPrinting { get; set; } = true;

        /// <summary>
        /// ValidateServerCertificate and ServerCertificateThumbprint are copied together into
        /// PPsettings.
        /// </summary>
        public bool ValidateServerCertificate { get; set; } = true;

        public string ServerCertificateThumbprint { get; set; }
    }
}
