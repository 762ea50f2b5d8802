using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using Newtonsoft.Json.Converters;

using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Models.Certificate;
using BriteLio.Transport.Models.Ezeep;
using BriteLio.Transport.Models.Printing;
using BriteLio.Transport.Models.SNMP;
using BriteLio.Transport.ValidationRules.DalroTo;
using BriteLio.Transport.ValidationRules.Printing;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.Models.Service
{
    /// <summary>
    /// Transportklasse zum konfigurieren des Dienstes
    /// </summary>
    internal class ServiceConfig : ModelBase
    {
        /// <summary>
        /// Konfiguration für den DalroTo Dienst
        /// </summary>
        [ValidateObject]
        public DalroToConfig DalroToConfig { get; set; } = new DalroToConfig();

        /// <summary>
        /// Konfiguration des Druckers
        /// </summary>
        [ValidateObject]
        public PrinterConfig PrinterConfig { get; set; } = new PrinterConfig();

        /// <summary>
        /// Konfiguration des SSL Dienstes 
        /// </summary>
        [ValidateObject]
        public SslConfig SslConfig { get; set; } = new SslConfig();

        /// <summary>
        /// Konfiguration des Ezeep Dienstes
        /// </summary>
        [ValidateObject]
        public EzeepConfig EzeepConfig { get; set; } = new EzeepConfig();

        /// <summary>
        /// Konfiguration der Zertifikate
        /// </summary>
        [ValidateObject]
        public CertificateConfig CertificateConfig { get; set; } = new CertificateConfig();

        /// <summary>
        /// Führt die validierung der Konfiguration aus
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns>Liste der Probleme</returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Collects the thumbprints of certificates that are switched on and drops blank ones.
            // Each remaining thumbprint must match one in DescCertificates, ignoring case, so
            // "ab12" matches "AB12". Any number of missing thumbprints yields a single error.
            if (new[]
                {
                    SslConfig.UseClientPrintCertificate ? SslConfig.ClientPrintCertificate : null,
                    SslConfig.UseRootPrintCertificate ? SslConfig.RootPrintCertificate : null,
                    SslConfig.UseWebServerCertificate ? SslConfig.WebServerCertificate : null
                }.Where(r => !string.IsNullOrWhiteSpace(r))
                .Where(r=>!CertificateConfig.DescCertificates.Any(c => string.Equals(c.Thumbprint, r, System.StringComparison.InvariantCultureIgnoreCase))).Any())
            {
                // No member names are given, so the error applies to the whole model.
                yield return new ValidationResult(TranslationKey.ERROR_CERT_REQ_BUT_MISSING.ToString());
            }
        }
    }
}
