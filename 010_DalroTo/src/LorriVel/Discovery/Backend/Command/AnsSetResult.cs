/*
 * Result codes held as 16-bit values: Unknown 0, Success 1, ReadOnly 2.
 */
namespace DalroTo.LorriVel.Discovery.Backend.Command;

enum AnsSetResult : ushort {
    Unknown,
    Success,
    ReadOnly
};
