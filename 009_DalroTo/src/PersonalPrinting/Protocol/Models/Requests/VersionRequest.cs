/*
 * Request tagged GetVersion; it derives from ClientRequest directly, so it carries no identity.
 */
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    [Description("GetVersion")]
    public class VersionRequest : ClientRequest { }
}
