/*
 * Holds a fixed identity and a replaceable seat; ToString prints "identity @ seat", leaving a side
 * empty when it is null.
 */
namespace DalroTo.Common.Presence
{
    public class SimplePresence : IUserPresence
    {
        public IUserIdentity Identity { get; }
        public IUserSeat Seat { get; set; }

        public SimplePresence(IUserIdentity identity, IUserSeat seat)
        {
            Identity = identity;
            Seat = seat;
        }

        public override string ToString()
        {
            return $"{Identity} @ {Seat}";
        }
    }
}
