/*
 * Plain settings holder of public fields. The enum fields PpType and JobMode hold their default
 * values unless set.
 */
namespace DalroTo.BriteLio.Powershell.Models
{
    using global::BriteLio.Transport.Models.PersonalPrinting;

    public class PPServerSettings
    {
        public bool IsActive;
        public PersonalPrintingType PpType;
        public string ServerUrl;
        public string Password;
        public bool ValidateCertificate;
        public string CertificateThumbprint;
        public JobHandlingMode JobMode;
    }
}
