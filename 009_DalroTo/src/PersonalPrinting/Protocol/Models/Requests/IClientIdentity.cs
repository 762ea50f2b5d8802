namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    /// <summary>
    /// Credentials an AuthenticatedRequest carries.
    /// </summary>
    public interface IClientIdentity {
    }
}
