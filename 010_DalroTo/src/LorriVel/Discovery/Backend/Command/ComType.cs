/*
 * A direction flag in bit 12: Server is 4096, Client is zero, and Mask isolates that bit.
 */
namespace DalroTo.LorriVel.Discovery.Backend.Command;

enum ComType : ushort {
    Client = 0,
    Server = 4096,
    Mask = 4096
};
