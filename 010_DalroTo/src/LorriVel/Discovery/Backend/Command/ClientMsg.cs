/*
 * Client answer codes, each the request value of the same name with the ComType.Server flag
 * cleared, so an answer and its request differ only in that bit.
 */
namespace DalroTo.LorriVel.Discovery.Backend.Command;

enum ClientMsg : ushort {
    AnsUnkown = (ushort)MsgType.ReqUnkown & ~(ushort)ComType.Server,
    AnsGetMac = (ushort)MsgType.ReqGetMac & ~(ushort)ComType.Server,
    AnsSetIp4 = (ushort)MsgType.ReqSetIp4 & ~(ushort)ComType.Server,
    AnsSetIp6 = (ushort)MsgType.ReqSetIp6 & ~(ushort)ComType.Server
};
