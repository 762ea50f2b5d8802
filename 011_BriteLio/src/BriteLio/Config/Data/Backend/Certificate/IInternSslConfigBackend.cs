/*
 * Internal storage contract for SslConfig; it declares no members of its own.
 */
using BriteLio.Transport.Models.Certificate;

namespace BriteLio.Config.Data.Backend.Certificate
{
    public interface IInternSslConfigBackend : IInternalDataBackend<SslConfig>
    {
    }
}
