namespace DalroTo.BriteLio.Transport.Models.Certificate
{
    /// <summary>
    /// Certificate filter.
    /// </summary>
    public class CertificateFilter : ModelBase
    {
        /// <summary>
        /// If the certificate has a private key.
        /// </summary>
        public bool HasPrivateKey { get; set; }
    }
}
