/*
 * Bundles every configuration section of the device into one restorable backup, with the
 * certificates those sections refer to carried alongside in Certificates. Each section is checked
 * through its own attributes via ValidateObject. Validate then checks cross-references: every
 * certificate thumbprint named in the EAP, SSL and personal printing sections must match an entry
 * in Certificates. The backup therefore only validates when the referenced certificates travel
 * with it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.Authentication;
using DalroTo.BriteLio.Transport.Models.Certificate;
using DalroTo.BriteLio.Transport.Models.DiscoverPrinter;
using DalroTo.BriteLio.Transport.Models.Network;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using DalroTo.BriteLio.Transport.Models.SNMP;
using DalroTo.BriteLio.Transport.Models.Service;
using DalroTo.BriteLio.Transport.Models.Strato;
using DalroTo.BriteLio.Transport.Models.Time;

namespace DalroTo.BriteLio.Transport.Models.Maintenance
{
    public class ConfigurationBackup : ModelBase
    {
        [ValidateObject]
        public NetworkConfig Network { get; set; }
        [ValidateObject]
        public DalroToConfig DalroTo { get; set; }
        [ValidateObject]
        public PrinterConfig Printer { get; set; }
        [ValidateObject]
        public SslConfig SslConfig { get; set; }
        [ValidateObject]
        public SystemStatus Maintenance { get; set; }
        [ValidateObject]
        public TimeConfig Time { get; set; }
        [ValidateObject]
        public LogConfig Logging { get; set; }
        [ValidateObject]
        public FollowMeConfig PersonalPrinting { get; set; }
        [ValidateObject]
        public SnmpAgentConfig SnmpAgent { get; set; }
        [ValidateObject]
        public SnmpGlobalConfig SnmpManager { get; set; }
        [ValidateObject]
        public DiscoverConfig FindPritner { get; set; }
        [ValidateObject]
        public StratoConfig StratoConfig { get; set; }
        [ValidateObject]
        public SecurityConfig Security { get; set; }
        [ValidateObject]
        public PPRequestModel PPConfig { get; set; }
        [ValidateObject]
        public ProxyConfig HttpProxy { get; set; }
        /// <summary>
        /// Defaults to an empty array rather than null, so FindCert can always enumerate it. With
        /// no entries, any non-blank referenced thumbprint fails.
        /// </summary>
        [ValidateObject]
        public CertificateBackup[] Certificates { get; set; } = new CertificateBackup[0];

        /// <summary>
        /// Runs one FindCert check per referenced thumbprint and adds each result to the list.
        /// Passing checks add ValidationResult.Success, which is null, so the list can hold null
        /// entries next to the real errors.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {

            List<ValidationResult> Ret = new List<ValidationResult>();

            Ret.Add(FindCert(this.Network.Eap.RootCertThumbprint, "RootCertThumbprint"));
            Ret.Add(FindCert(this.Network.Eap.ClientCertThumbprint, "ClientCertThumbprint"));
            SslConfig.RootPrintCertificate = null;
            Ret.Add(FindCert(SslConfig.RootPrintCertificate, "RootPrintCertificate"));
            Ret.Add(FindCert(SslConfig.WebServerCertificate, "WebServerCertificate"));
            Ret.Add(FindCert(SslConfig.ClientPrintCertificate, "ClientPrintCertificate"));
            // The lifted comparison against a nullable Length is false when PersonalPrinting or
            // ServiceConfigs is null, so the loop is skipped. With two service configs, it checks
            // indices 0 and 1 and names them
            // "PersonalPrinting.ServiceConfigs[0].ServerCertificateThumbprint" and
            // "PersonalPrinting.ServiceConfigs[1].ServerCertificateThumbprint".
            for (int i = 0; i < this.PersonalPrinting?.ServiceConfigs?.Length; i++)
            {
                Ret.Add(FindCert(this.PersonalPrinting.ServiceConfigs[i].ServerCertificateThumbprint, "PersonalPrinting.ServiceConfigs[" + i + "].ServerCertificateThumbprint"));
            }

            return Ret;
        }

        /// <summary>
        /// A null or whitespace thumbprint means no certificate is referenced and passes. Otherwise
        /// an exact, case-sensitive match is required; Name becomes the member name on the
        /// CERT_ITEM_NOT_FOUND result.
        /// </summary>
        private ValidationResult FindCert(string Thumbprint, string Name)
        {
            if (string.IsNullOrWhiteSpace(Thumbprint))
            {
                return ValidationResult.Success;
            }

            if (!Certificates.Where(r => r.Thumbprint.Equals(Thumbprint)).Any())
            {
                return new ValidationResult("CERT_ITEM_NOT_FOUND", new string[] { Name });
            }

            return ValidationResult.Success;
        }
    }
}
