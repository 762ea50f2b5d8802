/*
 * Request kinds without the server bit. Adding 0x1000 gives the matching MsgType code.
 */
using System;

namespace DalroTo.Selrolia.Finder.Command
{
    public enum ReqType : UInt16
    {
        Unkown = 0x0000,

        GetMac = 0x0001,
        SetIp4 = 0x0002,
        SetIp6 = 0x0003,
        Ident  = 0x0004,
    }
}
