/*
 * Client answer codes 0x0000 to 0x0003, with the ComType.Mask bit clear.
 */
using System;

namespace DalroTo.Selrolia.Finder.Command
{
    public enum ClientMsg : UInt16
    {
        AnsUnkown = 0x0000,
        AnsGetMac = 0x0001,
        AnsSetIp4 = 0x0002,
        AnsSetIp6 = 0x0003,
    }
}
