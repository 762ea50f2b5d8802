/*
 * Request kinds numbered 0 to 4, from Unkown through Ident.
 */
namespace DalroTo.MibeZa.Finder.Discovery.Backend.Command;

enum ReqType : ushort {
    Unkown,
    GetMac,
    SetIp4,
    SetIp6,
    Ident
};
