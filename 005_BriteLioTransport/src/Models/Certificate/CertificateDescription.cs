using BriteLio.Common.Attribute.Validation;
using BriteLio.Common.Certificates;
using BriteLio.Common.Extensions;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace BriteLio.Transport.Models.Certificate
{
    /// <summary>
    /// Holds the display name and thumbprint of a certificate.
    /// </summary>
    public class CertificateDescription : ModelBase
    {
        public CertificateDescription() { }

        public CertificateDescription(ICertificate cert, string[] lockedThumbprints)
        {
            this.IsLocked = lockedThumbprints.Any(locked => cert.Fingerprint.Equals(locked));
            this.HasPrivateKey = cert.HasPrivateKey;
            this.Thumbprint = cert.Fingerprint;
            this.IssuedBy = cert.Issuer.ExtractCn();
            this.IssuerHash = cert.IssuerHash;
            this.IssuedTo = cert.Subject.ExtractCn();
            this.Hash = cert.Hash;
            this.IsExpired = DateTime.UtcNow > cert.ValidUntil || DateTime.UtcNow < cert.ValidFrom;
            this.Valid = $"{cert.ValidFrom:yyyy-MM-dd} to {cert.ValidUntil:yyyy-MM-dd}";

        }

        /// <summary>
        /// Who the certificate was issued to
        /// </summary>
        [JsonProperty("IssuedTo")]
        public string IssuedTo { get; set; }

        /// <summary>
        /// Who the certificate was issued by
        /// </summary>
        [JsonProperty("IssuedBy")]
        public string IssuedBy { get; set; }

        /// <summary>
        /// The internal thumbprint of the certificate
        /// </summary>
        [Sha1Hash(AllowNullOrWhitespace = false)]
        [JsonProperty("Thumbprint")]
        public string Thumbprint { get; set; }

        /// <summary>
        /// Certificate hash
        /// </summary>
        [JsonProperty("Hash")]
        public string Hash { get; set; }

        /// <summary>
        /// Hash of the certificate issuer
        /// </summary>
        [JsonProperty("IssuerHash")]
        public string IssuerHash { get; set; }

        /// <summary>
        /// How long the certificate is valid
        /// </summary>
        [JsonProperty("Valid")]
        public string Valid { get; set; }

        /// <summary>
        /// True, if the certificate is expired
        /// </summary>
        [JsonProperty("IsExpired")]
        public bool IsExpired { get; set; }

        /// <summary>
        /// True, if the certificate has a private key.
        /// </summary>
        [JsonProperty("HasPrivateKey")]
        public bool HasPrivateKey { get; set; }
                
        /// <summary>
        /// True, if the certificate can not be changed or deleted
        /// </summary>
        [JsonProperty("IsLocked")]
        public bool IsLocked { get; set; }
    }
}
