using System.ComponentModel.DataAnnotations;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Thumbprint must be a non-empty SHA-1 hash. It is the key FindCert in ConfigurationBackup
    /// matches against. Bytes is stored unchecked.
    /// </summary>
    class CertificateBackup : ModelBase
    {
        [Sha1Hash(AllowNullOrWhitespace = false)]
        public string Thumbprint { get; set; }

        // avoid validation of content.
        // PFX (PKCS #12) files (.pfx, .p12) are a common format for storing a certificate and the associated private key. The MakeCert tool can export a certificate and its associated private key to a .pfx file.
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ff699202(v=vs.85).aspx#file_formats
        public byte[] Bytes { get; set; }
    }
}
