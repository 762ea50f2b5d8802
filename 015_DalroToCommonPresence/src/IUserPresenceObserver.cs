/*
 * Receives arrival and departure notifications for presences, reports its liveness and can be
 * stopped.
 */
namespace DalroTo.Common.Presence
{
	public interface IUserPresenceObserver
	{
		bool IsAlive { get; }
		void Arrived(IUserPresence presence);
		void Gone(IUserPresence presence);
		void Stop();
		bool IsPresent(IUserPresence presence);
	}
}
