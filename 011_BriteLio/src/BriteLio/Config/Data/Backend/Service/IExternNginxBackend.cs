/*
 * External backend that applies SslConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Certificate;

namespace BriteLio.Config.Data.Backend.Service
{
    public interface IExternNginxBackend : IExternalDataBackend<SslConfig>
    {
    }
}
