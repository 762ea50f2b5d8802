/*
 * Exposes a single read-only name that identifies the user of a presence.
 */
namespace DalroTo.Common.Presence
{
    public interface IUserIdentity
    {
        string Name { get; }
    }
}
