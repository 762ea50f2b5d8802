/*
 * Identifies a user by a name alone, and ToString returns that name.
 */
namespace DalroTo.Common.Presence
{
    public class NamedIdentity : IUserIdentity
    {
        public string Name { get; }

        public NamedIdentity(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
