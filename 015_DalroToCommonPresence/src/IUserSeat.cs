/*
 * Exposes a read-only name for the seat a presence is recorded at.
 */
namespace DalroTo.Common.Presence
{
    public interface IUserSeat
    {
        string Name { get; }
    }
}
