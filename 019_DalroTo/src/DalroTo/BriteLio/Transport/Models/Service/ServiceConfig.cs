/*
 * Models the service configuration as a tree of sections marked with ValidateObject, with
 * cross-field checks in Validate overrides. DalroToConfig reports a port clash between its Def and
 * Con sections. ServiceConfig checks that every enabled, non-blank SSL certificate thumbprint is
 * listed in CertificateConfig.DescCertificates.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Models.Certificate;
using DalroTo.BriteLio.Transport.Models.Ezeep;
using DalroTo.BriteLio.Transport.Translation;


namespace DalroTo.BriteLio.Transport.Models.Service
{
    internal class DalroToConfig : ModelBase
    {
        [ValidateObject(ErrorMessage = "ERROR_DALROTO_LOG_CONFIG_INVALID")]
        public SyslogLevel LogLevel { get; set; }

        [ValidateObject(ErrorMessage = "ERROR_DALROTO_DEF_CONFIG_INVALID")]
        public DalroToDefConfig Def { get; set; } = new DalroToDefConfig();

        [ValidateObject(ErrorMessage = "ERROR_DALROTO_CON_CONFIG_INVALID")]
        public DalroToConConfig Con { get; set; } = new DalroToConConfig();

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // A clash is reported only when Con is active: Def.Port 8080 and Con.Port 8080 with
            // Con inactive yields no result.
            if (Con != null && Con.IsActive && Def != null && Def.Port == Con.Port)
            {
                // Both member paths, "Def.Port" and "Con.Port", are attached so the error points
                // at both fields.
                yield return new ValidationResult("ERROR_DALROTO_PORT_CONFLICT",
                    new[] {$"{nameof(Def)}.{nameof(Def.Port)}", $"{nameof(Con)}.{nameof(Con.Port)}"});
            }
        }
    }

    internal class ServiceConfig : ModelBase
    {
        /// <summary>
        /// Each section starts as a new instance rather than null.
        /// </summary>
        [ValidateObject] public DalroToConfig DalroToConfig { get; set; } = new DalroToConfig();

        [ValidateObject] public PrinterConfig PrinterConfig { get; set; } = new PrinterConfig();

        [ValidateObject] public SslConfig SslConfig { get; set; } = new SslConfig();

        [ValidateObject] public EzeepConfig EzeepConfig { get; set; } = new EzeepConfig();

        [ValidateObject] public CertificateConfig CertificateConfig { get; set; } = new CertificateConfig();

        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Disabled certificates become null and are dropped together with blank ones. Any
            // remaining thumbprint without a case-insensitive match fails, so "AB12" matches a
            // listed "ab12".
            if ((new[]
                    {
                        SslConfig.UseClientPrintCertificate ? SslConfig.ClientPrintCertificate : null,
                        SslConfig.UseRootPrintCertificate ? SslConfig.RootPrintCertificate : null,
                        SslConfig.UseWebServerCertificate ? SslConfig.WebServerCertificate : null
                    }).Where(r => !string.IsNullOrWhiteSpace(r))
                    .Any(r =>
                        CertificateConfig.DescCertificates.Any(c => string.Equals(c.Thumbprint, r,
                            System.StringComparison.InvariantCultureIgnoreCase)) == false))
            {
                // One result with no member names is returned, however many certificates are
                // missing.
                yield return new ValidationResult(TranslationKey.ERROR_CERT_REQ_BUT_MISSING.ToString());
            }
        }
    }
}
