/*
 * Discovery settings: the timeout as text, a clear flag and an address range.
 */
using System;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface IDiscoveryViewModel : IRangeModel
    {
        String Timeout { get; set; }
        Boolean Clear { get; set; }
        ulong Range { get; }
    }
}
