/*
 * Authenticated request tagged GetCapabilities that has no parameters of its own.
 */
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;

namespace DalroTo.PersonalPrinting.Protocol.Models.Requests {
    [Description("GetCapabilities")]
    public class CapabilitiesRequest : AuthenticatedRequest { }
}
