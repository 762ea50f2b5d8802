/*
 * External backend that applies EzeepHubGatewayBase; it declares no members of its own.
 */
using BriteLio.Transport.Models.EzeepHubGateway;

namespace BriteLio.Config.Data.Backend.ezeepGateway
{
    public interface IEzeepGatewayBackend : IExternalDataBackend<EzeepHubGatewayBase>
    {
    }
}
