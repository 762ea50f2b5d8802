/*
 * External backend that applies CertificateConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Certificate;

namespace BriteLio.Config.Data.Backend.Certificate
{
    public interface IExternCertificateBackend : IExternalDataBackend<CertificateConfig>
    {
    }
}
