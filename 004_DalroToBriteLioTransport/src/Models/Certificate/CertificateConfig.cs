using System.Collections.Generic;
using System.Linq;

namespace DalroTo.BriteLio.Transport.Models.Certificate
{
    /// <summary>
    /// Holds the configuration of certificate service and a list of descriptions of certificates in a certificate store.
    /// </summary>
    public class CertificateConfig : ModelBase
    {
        /// <summary>
        /// List of certificate descriptions.
        /// </summary>
        public IEnumerable<CertificateDescription> DescCertificates { get; set; } = Enumerable.Empty<CertificateDescription>();

        /// <summary>
        /// If has unconfirmed certificate.
        /// </summary>
        public bool HasUnconfirmedCertificate { get; set; }
    }
}
