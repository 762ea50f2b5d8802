/*
 * Seat with a fixed name; a null name becomes "default", so Name is never null.
 */
namespace DalroTo.Common.Presence
{
    public class NamedSeat : IUserSeat
    {
        public string Name { get; }

        public NamedSeat(string name)
        {
            Name = name ?? "default";
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
