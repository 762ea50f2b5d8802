/*
 * Carries one certificate backup: its raw bytes plus the thumbprint that identifies it.
 */
using BriteLio.Common;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Maintenance
{
    /// <summary>
    /// Validation rejects a blank thumbprint.
    /// </summary>
    public class CertificateBackup : ModelBase
    {
        /// <summary />
        [Sha1Hash(AllowNullOrWhitespace = false)]
        public string Thumbprint { get; set; }

        /// <summary />
        public byte[] Bytes { get; set; }
    }
}
