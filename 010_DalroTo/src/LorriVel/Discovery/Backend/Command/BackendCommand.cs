/*
 * Message codes for discovery requests, plus a matching set of request kinds.
 */
namespace DalroTo.LorriVel.Discovery.Backend.Command
{
    enum MsgType : ushort
    {
        ReqUnkown = 0x1000,
        ReqGetMac = 0x1001,
        ReqSetIp4 = 0x1002,
        ReqSetIp6 = 0x1003,
        ReqIdent  = 0x1004,

        // The names the discovery manager sends under.
        GetServerList = ReqGetMac,
        SetParameter = ReqSetIp4,
        IdentifyDevice = ReqIdent
    }

    /// <summary>
    /// Each ReqType equals its MsgType minus 0x1000, e.g. SetIp4 2 and ReqSetIp4 0x1002.
    /// </summary>
    enum ReqType : ushort
    {
        Unkown = 0,
        GetMac = 1,
        SetIp4 = 2,
        SetIp6 = 3,
        Ident = 4
    }
}
