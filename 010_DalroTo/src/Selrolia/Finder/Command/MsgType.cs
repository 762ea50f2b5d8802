/*
 * Request codes are ComType.Server OR a ReqType value, for example ReqSetIp4 0x1002 = 0x1000 |
 * SetIp4. Mask isolates that bit.
 */
using System;

namespace DalroTo.Selrolia.Finder.Command
{
    public enum ComType : UInt16
    {
        Mask = 0x1000,

        Client = 0x0000,
        Server = 0x1000,
    }

    public enum MsgType : UInt16
    {
        ReqUnkown = 0x1000,
        ReqGetMac = 0x1001,
        ReqSetIp4 = 0x1002,
        ReqSetIp6 = 0x1003,
        ReqIdent  = 0x1004,
    }
}
