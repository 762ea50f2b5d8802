/*
 * Describes SSL certificate choices for three roles (web server, client print and root print),
 * each as a use flag plus a thumbprint string. The thumbprint attributes accept null or
 * whitespace, so a blank slot passes attribute validation. Validate adds the pairing rule that an
 * enabled role must name a certificate. Each failure carries its member name, and the checks run
 * root, then client, then web server.
 */
using DalroTo.BriteLio.Common.Attribute.Validation;
using DalroTo.BriteLio.Transport.Translation;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.Certificate
{
    /// <summary>
    /// SSL Configuration.
    /// </summary>
    public class SslConfig : ModelBase
    {
        /// <summary>
        /// If UseWebServerCertificate.
        /// </summary>
        [JsonProperty("UseWebServerCertificate")]
        public bool UseWebServerCertificate { get; set; }

        /// <summary>
        /// Web server cert.
        /// </summary>
        [Sha1Hash(AllowNullOrWhitespace = true)]
        [JsonProperty("WebServerCertificate")]
        public string WebServerCertificate { get; set; }

        /// <summary>
        /// If a client print certificate is used.
        /// </summary>
        [JsonProperty("UseClientPrintCertificate")]
        public bool UseClientPrintCertificate { get; set; }

        /// <summary>
        /// Client certificate.
        /// </summary>
        [Sha1Hash(AllowNullOrWhitespace = true)]
        [JsonProperty("ClientPrintCertificate")]
        public string ClientPrintCertificate { get; set; }

        /// <summary>
        /// If a root print certificate is used.
        /// </summary>
        [JsonProperty("UseRootPrintCertificate")]
        public bool UseRootPrintCertificate { get; set; }

        /// <summary>
        /// Root certificate.
        /// </summary>
        [Sha1Hash(AllowNullOrWhitespace = true)]
        [JsonProperty("RootPrintCertificate")]
        public string RootPrintCertificate { get; set; }

        /// <summary>
        /// Validation.
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>The validation results</returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Example: UseRootPrintCertificate true with RootPrintCertificate "  " yields one
            // ERROR_CERT_SSL_INCOMPLETE result, while the same blank value with the flag false
            // yields nothing.
            if (this.UseRootPrintCertificate && true.Equals(string.IsNullOrWhiteSpace(this.RootPrintCertificate)))
            {
                // The member name array ties the error to the RootPrintCertificate field rather
                // than to the whole model.
                yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new string[] { nameof(this.RootPrintCertificate) });
            }

            // The checks are independent, so three enabled roles with blank thumbprints yield
            // three results.
            if (this.UseClientPrintCertificate && true.Equals(string.IsNullOrWhiteSpace(this.ClientPrintCertificate)))
            {
                yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new string[] { nameof(this.ClientPrintCertificate) });
            }

            if (this.UseWebServerCertificate && true.Equals(string.IsNullOrWhiteSpace(this.WebServerCertificate)))
            {
                // The message is the translation key's name, not translated text.
                yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new string[] { nameof(this.WebServerCertificate) });
            }
        }
    }
}
