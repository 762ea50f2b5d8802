using System.Collections.Generic;
using DalroTo.BriteLio.Transport.Translation;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;
using System.ComponentModel.DataAnnotations;

namespace DalroTo.BriteLio.Transport.Models.Certificate
{


    public class SslConfig : ModelBase
    {
        [JsonProperty("UseWebServerCertificate")]
        public bool UseWebServerCertificate { get; set; }

        /// <summary>
        /// Blank passes this attribute because an empty thumbprint is only an error when the
        /// matching Use flag is true, which Validate checks.
        /// </summary>
        [JsonProperty("WebServerCertificate")]
        [Sha1Hash(AllowNullOrWhitespace = true)]
        public string WebServerCertificate { get; set; }

        [JsonProperty("UseClientPrintCertificate")]
        public bool UseClientPrintCertificate { get; set; }

        [JsonProperty("ClientPrintCertificate")]
        [Sha1Hash(AllowNullOrWhitespace = true)]
        public string ClientPrintCertificate { get; set; }

        [JsonProperty("UseRootPrintCertificate")]

        public bool UseRootPrintCertificate { get; set; }

        [JsonProperty("RootPrintCertificate")]
        [Sha1Hash(AllowNullOrWhitespace = true)]
        public string RootPrintCertificate { get; set; }

        /// <summary>
        /// Validates the model.
        /// Checks if RootPrintCertificate is present if useRootPrintCertificate is true.
        /// Checks if ClientPrintCertificate is present if UseClientPrintCertificate is true.
        /// Checks if WebserverCertificate is present if UseWebserverCertificate is true.
        ///
        /// Note: ThumbrintLength is checked on the Object; no explict check is needed here.
        /// </summary>
        /// <param name="validationContext"></param>
        /// <returns>List of errors</returns>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Each check runs on its own, so all three errors can come back together. A thumbprint
            // sent while its flag is false is kept and raises no error here.
            if (UseRootPrintCertificate && string.IsNullOrWhiteSpace(RootPrintCertificate))
            {
                // The message is the translation key's name, not display text. The member name
                // ties the error to that field.
                yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new[] { "RootPrintCertificate" } );
            }
            if (UseClientPrintCertificate && string.IsNullOrWhiteSpace(ClientPrintCertificate))
            {
                yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new[] { "ClientPrintCertificate" });
            }
            if (UseWebServerCertificate && string.IsNullOrWhiteSpace(WebServerCertificate))
            {
                yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new[] { "WebServerCertificate"});
            }

        }
    }
}
