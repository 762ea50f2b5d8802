/*
 * Carries one certificate inside a configuration backup: its thumbprint, which must pass the
 * Sha1Hash check and may not be blank, together with its raw bytes.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Maintenance
{
    public class CertificateBackup : ModelBase
    {
        [Sha1Hash(AllowNullOrWhitespace = false)]
        public string Thumbprint { get; set; }

        /// <summary>
        /// Raw certificate content. No format is enforced here; ConfigurationBackup matches entries
        /// only by Thumbprint.
        /// </summary>
        public byte[] Bytes { get; set; }
    }
}
