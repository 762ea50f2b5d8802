/*
 * Holds per-connection personal printing settings: a password, certificate validation options, and
 * the multi-service and job handling modes.
 */
using System.ComponentModel.DataAnnotations;


namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel
{
    public class PPsettings : ModelBase
    {
        public string Password { get; set; }

        public bool ValidateCertificate { get; set; }

        public string CertificateThumbprint {
            get;
            set;
        }

        public MultiServiceMode HAMode { get; set; }
        public JobHandlingMode JobMode { get; set; }

        public PPsettings()
        {
        }

        /// <summary>
        /// Takes the two modes from the seat, and the thumbprint, the validate flag and the
        /// password from the service's Pin. Both arguments must be non-null.
        /// </summary>
        public PPsettings(SeatConfig seat, ServiceConfig service)
        {
            JobMode = seat.JobHandlingMode;
            CertificateThumbprint = service.ServerCertificateThumbprint;
            ValidateCertificate = service.ValidateServerCertificate;
            HAMode = seat.MultiServiceMode;
            Password = service.Pin;
        }
    }
}
