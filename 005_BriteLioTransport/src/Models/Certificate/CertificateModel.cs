/*
 * Defines certificate-related models: a listing of certificate descriptions, a private-key filter,
 * an unlock request with a required password, and the SSL configuration that chooses thumbprints
 * for the web server and print connections. SslConfig pairs each Use flag with a thumbprint
 * string, and its Validate ties each pair together so that an enabled certificate cannot be left
 * without a thumbprint.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.Translation;

namespace BriteLio.Transport.Models.Certificate;

public class CertificateConfig : ModelBase
{
    #region Properties

    /// <summary>
    /// Starts as an empty sequence so callers can enumerate it without a null check.
    /// </summary>
    public IEnumerable<CertificateDescription> DescCertificates { get; set; } = Enumerable.Empty<CertificateDescription>();

    public bool HasUnconfirmedCertificate { get; set; }

    #endregion
}

public class CertificateFilter : ModelBase
{
    #region Properties

    public bool HasPrivateKey { get; set; }

    #endregion
}

public class CertificateUnlock
{
    #region Properties

    [ExtRequired(AllowEmptyStrings = false)]
    public string Password { get; set; }

    #endregion
}

public class SslConfig : ModelBase
{
    #region Properties

    /// <summary>
    /// Explicit JSON names keep the serialized keys fixed even if a property is renamed.
    /// </summary>
    [JsonProperty("UseWebServerCertificate")]
    public bool UseWebServerCertificate { get; set; }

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

    #endregion

    #region Methods

    /// <summary>
    /// The thumbprint attributes accept blank values, so this method enforces that each enabled
    /// certificate has a thumbprint; a disabled flag leaves its thumbprint unchecked. It yields at
    /// most three results, in root, client, web server order. Example: UseClientPrintCertificate
    /// true with ClientPrintCertificate "  " yields one ERROR_CERT_SSL_INCOMPLETE on
    /// ClientPrintCertificate.
    /// </summary>
    public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        if (UseRootPrintCertificate && string.IsNullOrWhiteSpace(RootPrintCertificate))
        {
            yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new[] { nameof(RootPrintCertificate) });
        }

        if (UseClientPrintCertificate && string.IsNullOrWhiteSpace(ClientPrintCertificate))
        {
            yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new[] { nameof(ClientPrintCertificate) });
        }

        if (UseWebServerCertificate && string.IsNullOrWhiteSpace(WebServerCertificate))
        {
            yield return new ValidationResult(TranslationKey.ERROR_CERT_SSL_INCOMPLETE.ToString(), new[] { nameof(WebServerCertificate) });
        }
    }
    
    #endregion
}
