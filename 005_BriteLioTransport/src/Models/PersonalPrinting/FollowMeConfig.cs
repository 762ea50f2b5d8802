using BriteLio.Common.Attribute.Validation;
using System;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography.X509Certificates;

namespace BriteLio.Transport.Models.PersonalPrinting
{
    /// <summary>
    /// Follow-Me config
    /// </summary>
    public class FollowMeConfig : ModelBase
    {
        public bool IsActive { get; set; } = false;

        [Required]
        [Count(1, 4)]
        public SeatConfig[] SeatConfigs { get; set; } = new SeatConfig[] { new() };

        [Required]
        [Count(1, 4)]
        public ServiceConfig[] ServiceConfigs { get; set; } = new ServiceConfig[] { new() };
    }

    public class PPActivity : ModelBase
    {
        public bool IsActive { get; set; } = false;

        /// <summary>
        /// Could be DHCP host name or maybe even IP
        /// </summary>
        public string LastIdentity { get; set; }
    }

    /// <summary>
    /// Response to a GetVersions request
    /// </summary>
    public class PPVersionResponse : ModelBase
    {
        /// <summary>
        /// All available versions
        /// </summary>
        public System.Collections.Generic.IEnumerable<PPVersion> Versions = new System.Collections.Generic.List<PPVersion>();
    }

    

    /// <summary>
    /// Has no credential attributes.
    /// </summary>
    public class SeatConfig
    {
        /// <summary>
        /// Used by Hub, this is what name the seat will have in the Hub UI.
        /// </summary>
        public string SeatName { get; set; } = "?";

        /// <summary>
        /// With multiple services the active status can be set for each service.
        /// If a service is active different from all services active will also be set.
        /// </summary>
        public bool IsActive { get; set; } = true;

        /// <summary />
        public MultiServiceMode MultiServiceMode { get; set; }

        /// <summary>
        /// The IDs will be references to full service elements. WebHub will not have seat&services combined (unlike TP-config XML)
        /// </summary>
        public string[] ServiceConfigIds { get; set; } = new string[] { "?" };

        /// <summary />
        public JobHandlingMode JobHandlingMode { get; set; }
    }

    /// <summary>
    /// This is a copy of <c>ServiceConfigType</c> from the UI elements, keeping the same names if possible.
    /// </summary>
    public class ServiceConfig : ModelBase
    {
        /// <summary />
        public string Comment { get; set; }

        /// <summary />
        [Required]
        public string ConfigId { get; set; } = Guid.NewGuid().ToString();

        /// <summary />
        [Range(1, int.MaxValue, ErrorMessage = "ERROR_COPIES_TO_PRINT_INVALID")]
        public int CopiesToPrint { get; set; } = 1;

        /// <summary />
        public bool DeleteJobAfterPrinting { get; set; } = true;

        /// <summary />
        public string LangId { get; set; } = "en";

        /// <summary />
        [Range(1, int.MaxValue, ErrorMessage = "ERROR_MAX_JOBS_INVALID")]
        public int MaxJobs { get; set; } = 10;

        /// <summary>
        /// SCEP/X509 supports password - this is for the service
        /// </summary>
        public string Pin { get; set; } = "change_me!";

        /// <summary />
        [PrinterPpId]
        public string PrinterId { get; set; } = "1";

        /// <summary>
        /// Whether or not progress is needed
        /// </summary>
        public bool RequireProgress { get; set; } = true;

        /// <summary />
        /// <example>https://tp-pp-server/</example>
        [Required]
        [Uri(Kind = System.UriKind.Absolute, RequireHost = true, Schemes = new[] { "http", "https" })]
        public string ServerUri { get; set; } = "https://tp-pp-server/";

        /// <summary />
        public string ServerCertificateThumbprint { get; set; }

        /// <summary />
        public string UserAgent { get; set; } = "RenbeZo";

        /// <summary />
        public bool ValidateServerCertificate { get; set; } = true;
    }
}
