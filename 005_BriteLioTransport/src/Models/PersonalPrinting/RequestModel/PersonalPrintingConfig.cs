using BriteLio.Common.Attribute.Validation;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    /// <summary>
    /// This is just a mish-mash of old and new protocol.
    /// Sadly, we have called it `Follow-Me` since we got renamed.
    /// </summary>
    public class PersonalPrintingConfig : ModelBase
    {
        /// <summary />
        [Required]
        public PPsettings Settings { get; set; } = new();

        /// <summary />
        [Required]
        [Count(1, 4)]
        public PPService[] Servers { get; set; } = new[] { new PPService() };
    }

    public class PPReader : ModelBase
    {
        /// <summary>
        /// Lets serializers and object initializers build a reader that keeps the property defaults
        /// (inactive, PrinterID "1").
        /// </summary>
        public PPReader()
        {
        }

        /// <summary>
        /// Include all known so we can re-create the config `as-is`
        /// </summary>
        public PPReader(ServiceConfig service, bool active, string name)
        {
            // Only Comment and PrinterId come from the service; the active flag and name are
            // passed in separately because they belong to the seat. The service must not be null.
            IsActive = active;
            Comment = service.Comment;
            PrinterID = service.PrinterId;
            Name = name;
        }

        /// <summary />
        public string Comment { get; set; }

        /// <summary />
        public bool IsActive { get; set; } = false;

        /// <summary>
        /// Subset of service/seat name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Service side printer id
        /// </summary>
        [PrinterPpId]
        public string PrinterID { get; set; } = "1";
    }

    /// <summary>
    /// These map to IServer elements, but with less details.
    /// </summary>
    public class PPService : ModelBase
    {
        /// <summary />
        [Required(ErrorMessage = "ERROR_FIELD_IS_REQUIRED")]
        [Uri(Kind = System.UriKind.Absolute, RequireHost = true, Schemes = new[] { "http", "https" })]
        public string ServerUri { get; set; } = "https://dalroto-personal-printing-server";

        /// <summary />
        public PPService()
        {
        }

        /// <summary />
        public PPService(string uri)
        {
            // The URI is stored as given. It is checked only by the Uri attribute when the model
            // is validated, so a relative or non-http value is accepted here.
            ServerUri = uri;
        }
    }

    /// <summary>
    /// Personal printing settings.
    /// Do not have the list of services, this is not going to be a mirror of UI elements.
    /// This is just for local usage.
    /// </summary>
    public class PPsettings : ModelBase
    {
        /// <summary />
        public PPsettings()
        {
        }

        /// <summary />
        public PPsettings(SeatConfig seat, ServiceConfig service)
        {
            // Both arguments must be non-null. The job and HA modes come from the seat, while the
            // certificate settings and password come from the service.
            JobMode = seat.JobHandlingMode;
            CertificateThumbprint = service.ServerCertificateThumbprint;
            ValidateCertificate = service.ValidateServerCertificate;
            HAMode = seat.MultiServiceMode;
            // The service Pin overwrites the "change_me!" default, even when the Pin is null.
            Password = service.Pin;
        }

        /// <summary />
        public string CertificateThumbprint { get; set; }

        /// <summary />
        public MultiServiceMode HAMode { get; set; }

        /// <summary />
        public JobHandlingMode JobMode { get; set; }

        /// <summary />
        /// <remarks>Could also be a PIN - it's just one field on the UI</remarks>
        public string Password { get; set; } = "change_me!";

        /// <summary />
        public bool ValidateCertificate { get; set; }
    }

    /// <summary>
    /// Unlike PPService.ServerUri, Uri has no Required attribute. The plain and encrypted password
    /// are kept as separate fields.
    /// </summary>
    public class PullPrintingConfig : ModelBase
    {
        /// <summary />
        /// <example>https://pp2.ezeep.com/</example>
        [Uri(Kind = System.UriKind.Absolute, RequireHost = true, Schemes = new[] { "http", "https" })]
        public string Uri { get; set; } = "https://pp2.ezeep.com/";

        /// <summary />
        public string Password { get; set; }

        /// <summary />
        public byte[] PasswordEncrypted { get; set; }

        /// <summary />
        public JobHandlingMode JobMode { get; set; }
    }
}
