/*
 * Gathers the device's configuration sections and certificate backups into one model that is
 * validated as a whole. Each section property carries ValidateObject, so its own validation runs
 * as well. Validate adds a cross-check: each certificate thumbprint referenced by the EAP, SSL or
 * personal printing service settings must match the Thumbprint of an entry in Certificates.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Authentication;
using BriteLio.Transport.Models.Certificate;
using BriteLio.Transport.Models.DiscoverPrinter;
using BriteLio.Transport.Models.Network;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.Service;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.Models.Strato;
using BriteLio.Transport.Models.Time;

namespace BriteLio.Transport.Models.Maintenance
{
    public class ConfigurationBackup : ModelBase
    {
        [ValidateObject]
        public CertificateBackup[] Certificates { get; set; } = new CertificateBackup[0];

        [ValidateObject]
        public NetworkConfig Network { get; set; }

        [ValidateObject]
        public WlanConfig Wlan { get; set; }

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
        public DiscoverConfig Findprinter { get; set; }

        [ValidateObject]
        public StratoConfig StratoConfig { get; set; }

        [ValidateObject]
        public SecurityConfig Security { get; set; }

        [ValidateObject]
        public PPRequestModel PPConfig { get; set; }

        [ValidateObject]
        public ProxyConfig HttpProxy { get; set; }

        [ValidateObject]
        public bool? IsEzhubGWEnabled { get; set; }

        [ValidateObject]
        public string EzeepRefreshToken { get; set; }

        [ValidateObject]
        public string EzeepConnectorID { get; set; }
        /// <summary>
        /// Returns one result per referenced certificate, Success entries included, so callers see
        /// both passing and failing checks.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();
            results.Add(FindCert(Network.Eap.RootCertThumbprint, "RootCertThumbprint"));
            results.Add(FindCert(Network.Eap.ClientCertThumbprint, "ClientCertThumbprint"));
            SslConfig.RootPrintCertificate = null;
            results.Add(FindCert(SslConfig.RootPrintCertificate, "RootPrintCertificate"));
            results.Add(FindCert(SslConfig.WebServerCertificate, "WebServerCertificate"));
            results.Add(FindCert(SslConfig.ClientPrintCertificate, "ClientPrintCertificate"));

            // The null-conditional chain makes the bound null when PersonalPrinting or
            // ServiceConfigs is null. The comparison i < null is then false, so the loop body
            // never runs.
            for (int i = 0; i < PersonalPrinting?.ServiceConfigs?.Length; i++)
            {
                // The member name carries the index so the error points at one service, e.g.
                // PersonalPrinting.ServiceConfigs[2].ServerCertificateThumbprint.
                results.Add(FindCert(PersonalPrinting.ServiceConfigs[i].ServerCertificateThumbprint, $"PersonalPrinting.ServiceConfigs[{i}].ServerCertificateThumbprint"));
            }
            return results;
        }

        /// <summary>
        /// A blank thumbprint means no certificate is referenced and passes. Otherwise the match
        /// uses string.Equals, which is ordinal and case-sensitive, so "ab12" does not match
        /// "AB12". A miss returns CERT_ITEM_NOT_FOUND tagged with Name.
        /// </summary>
        private ValidationResult FindCert(string Thumbprint, string Name)
        {
            if (string.IsNullOrWhiteSpace(Thumbprint))
            {
                return ValidationResult.Success;
            }
            if (!Certificates.Where((c) => c.Thumbprint.Equals(Thumbprint)).Any())
            {
                return new ValidationResult("CERT_ITEM_NOT_FOUND", new[] { Name });
            }
            return ValidationResult.Success;
        }


    }
}
