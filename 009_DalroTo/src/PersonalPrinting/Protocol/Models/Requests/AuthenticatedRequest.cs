/*
 * Base for requests that carry a client identity; only subclasses can create one.
 */
namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    public class AuthenticatedRequest : ClientRequest {
        public IClientIdentity Identity { get; set; }

        protected AuthenticatedRequest() { }
    }
}
