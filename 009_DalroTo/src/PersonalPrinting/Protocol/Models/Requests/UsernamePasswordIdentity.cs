/*
 * Identity made of a user name and a password. ToString shows the type name and user name but
 * leaves out the password, for example "UsernamePasswordIdentity (user1)".
 */
namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    public class UsernamePasswordIdentity : IClientIdentity {
        public UsernamePasswordIdentity(string userName, string password) {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }

        public override string ToString() {
            return string.Format("{0} ({1})", this.GetType().Name, this.UserName);
        }
    }
}
