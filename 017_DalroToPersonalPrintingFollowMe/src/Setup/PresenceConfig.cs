/*
 * Holds one observed presence together with the seat config it matched and the service configs
 * resolved for that seat, as built by FollowMeSetup.GetConfigurations. The values are read-only
 * from outside.
 */
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Models;

namespace DalroTo.PersonalPrinting.FollowMe.Setup
{
	public class PresenceConfig
	{
		public PresenceConfig (IUserPresence presence, SeatConfig seatConfig, ServiceConfig[] serviceConfigs)
		{
			Presence = presence;
			SeatConfig = seatConfig;
			ServiceConfigs = serviceConfigs;
		}

		public IUserPresence Presence { get; private set; }
		public SeatConfig SeatConfig { get; private set; }
		public ServiceConfig[] ServiceConfigs { get; private set; }
	}
}
