/*
 * Two settings models: a base holding an Enabled switch, and a config that extends it with Quiet
 * and Scope.
 */
namespace DalroTo.BriteLio.Transport.Models.EzeepHubGateway
{
    public class EzeepHubGatewayBase : ModelBase
    {
        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Inherits Enabled from the base.
    /// </summary>
    public class EzeepHubGatewayConfig : EzeepHubGatewayBase
    {
        /// <summary>
        /// Quiet
        /// </summary>
        public bool Quiet { get; set; }

        /// <summary>
        /// Scope
        /// </summary>
        public string Scope { get; set; }
    }
}
