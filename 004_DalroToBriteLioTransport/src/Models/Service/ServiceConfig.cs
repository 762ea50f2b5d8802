/*
 * Bundles the service, printer, SSL, ezeep and certificate configurations. Each starts as a new
 * instance and is validated through ValidateObject. Validate then checks that every SSL
 * certificate in use exists among the certificate descriptions. It differs from
 * ConfigurationBackup in two ways. A certificate is only considered when its Use flag is set, and
 * thumbprints are compared ignoring case.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.Certificate;
using DalroTo.BriteLio.Transport.Models.Ezeep;
using DalroTo.BriteLio.Transport.Translation;

namespace DalroTo.BriteLio.Transport.Models.Service
{
    public class ServiceConfig : ModelBase
    {
        [ValidateObject]
        public DalroToConfig DalroToConfig { get; set; } = new DalroToConfig();

        [ValidateObject]
        public PrinterConfig PrinterConfig { get; set; } = new PrinterConfig();

        [ValidateObject]
        public SslConfig SslConfig { get; set; } = new SslConfig();

        [ValidateObject]
        public EzeepConfig EzeepConfig { get; set; } = new EzeepConfig();

        [ValidateObject]
        public CertificateConfig CertificateConfig { get; set; } = new CertificateConfig();

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // A disabled certificate becomes null here and is dropped by the whitespace filter,
            // whatever thumbprint is stored for it.
            string[] thumbprints = new[]
            {
                SslConfig.UseClientPrintCertificate ? SslConfig.ClientPrintCertificate : null,
                SslConfig.UseRootPrintCertificate ? SslConfig.RootPrintCertificate : null,
                SslConfig.UseWebServerCertificate ? SslConfig.WebServerCertificate : null,
            };

            // The comparison uses the invariant culture and ignores case, so "AB12" matches a
            // description thumbprint "ab12". A single error with no member names is yielded
            // however many certificates are missing.
            if (thumbprints.Where(r => !string.IsNullOrWhiteSpace(r))
                .Where(r => !CertificateConfig.DescCertificates.Any(c => string.Equals(c.Thumbprint, r, System.StringComparison.InvariantCultureIgnoreCase)))
                .Any())
            {
                yield return new ValidationResult(TranslationKey.ERROR_CERT_REQ_BUT_MISSING.ToString());
            }
        }
    }
}
