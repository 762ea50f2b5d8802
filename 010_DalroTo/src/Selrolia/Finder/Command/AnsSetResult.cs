/*
 * 16-bit outcome codes of a set answer: unknown, success or read-only.
 */
using System;

namespace DalroTo.Selrolia.Finder.Command
{
    public enum AnsSetResult:UInt16
    {
        Unknown = 0x0,
        Success = 0x1,
        ReadOnly = 0x2,
    }
}
