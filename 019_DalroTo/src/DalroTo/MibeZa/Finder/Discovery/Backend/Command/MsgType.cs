/*
 * Request codes, each the ReqType value of the same name (0 to 4) ORed with the ComType.Server
 * flag, so the request kind and the flag share one 16-bit value.
 */
namespace DalroTo.MibeZa.Finder.Discovery.Backend.Command;

enum MsgType : ushort {
    ReqUnkown = (ushort)ReqType.Unkown | (ushort)ComType.Server,
    ReqGetMac = (ushort)ReqType.GetMac | (ushort)ComType.Server,
    ReqSetIp4 = (ushort)ReqType.SetIp4 | (ushort)ComType.Server,
    ReqSetIp6 = (ushort)ReqType.SetIp6 | (ushort)ComType.Server,
    ReqIdent = (ushort)ReqType.Ident | (ushort)ComType.Server
};
