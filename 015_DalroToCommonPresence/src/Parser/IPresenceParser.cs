/*
 * Turns a raw id string and a source name into a presence.
 */
namespace DalroTo.Common.Presence.Parser
{
	public interface IPresenceParser
	{
		IUserPresence Parse(string id, string src);
	}

}
