using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.Protocol;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;

namespace DalroTo.PersonalPrinting.FollowMe.Setup
{
    /// <summary>
    /// Interface to interact with the registered backing implementation for Follow Me client setup
    /// </summary>
	public interface IFollowMeSetup
    {
        /// <summary>
        /// Get all configurations available for the current user and presence state
        /// </summary>
        /// <param name="presence">Presence in current working environment</param>
        /// <returns>Array of configurations</returns>
        PresenceConfig[] GetConfigurations(IUserPresence presence);

        /// <summary>
        /// Create a print service client using the specified presence configuration and service
        /// </summary>
        /// <param name="cfg">Presence configuration</param>
        /// <param name="srv">Service configuration</param>
        /// <returns>Client object for secure service connectivity</returns>
		IPersonalPrintingService GetService(PresenceConfig cfg, ServiceConfig srv);
        
        /// <summary>
        /// Create a client identity from the specified presence configuration and service configuration
        /// </summary>
        /// <param name="cfg">Presence configuration</param>
        /// <param name="srv">Service configuration</param>
        /// <returns>Identity object for authentication requests</returns>
        IClientIdentity GetId(PresenceConfig cfg, ServiceConfig srv);
	}
}
