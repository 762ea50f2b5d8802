using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PPsettings : ModelBase
    {
        //copy fom S/v1 as this is always mandatory
        public string Password { get; set; } = "change_me!";

        public Boolean ValidateCertificate { get; set; }

        public string CertificateThumbprint { get; set; }

        public MultiServiceMode HAMode { get; set; }

        public JobHandlingMode JobMode { get; set; }

        public PPsettings() { }

        /// <summary>Creates a setting from a seat config.</summary>
        /// <param name="seat">Seat configuration.</param>
        /// <param name="service">Service configuration.</param>
        public PPsettings(SeatConfig seat, ServiceConfig service)
        {
            // The seat supplies the job and multi-service modes, and the service supplies the
            // certificate settings and the password.
            JobMode = seat.JobHandlingMode;
            CertificateThumbprint = service.ServerCertificateThumbprint;
            ValidateCertificate = service.ValidateServerCertificate;
            HAMode = seat.MultiServiceMode;
            // Password takes the service Pin as it is, so an empty Pin replaces the non-empty
            // default.
            Password = service.Pin;
        }
    }
}
