/*
 * Pairs the seat a presence is recorded at with the identity there, which may be null.
 */
namespace DalroTo.Common.Presence
{
	public interface IUserPresence
	{
		IUserSeat Seat { get; }
		IUserIdentity Identity { get; }
	}
}
