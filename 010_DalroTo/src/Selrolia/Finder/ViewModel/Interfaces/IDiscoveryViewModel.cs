/*
 * Discovery settings bound as text, plus a get-only unsigned 64-bit Range.
 */
using System;

namespace DalroTo.Selrolia.Finder.ViewModel.Interfaces
{
    public interface IDiscoveryViewModel
    {
        string Timeout { get; set; }
        bool UseRange { get; set; }
        bool Clear { get; set; }
        string RangeHead { get; set; }
        string RangeTail { get; set; }
        UInt64 Range { get; }
    }
}
