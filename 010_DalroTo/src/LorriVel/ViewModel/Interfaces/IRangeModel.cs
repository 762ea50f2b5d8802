/*
 * Optional address range given as head and tail text, switched by UseRange.
 */
using System;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface IRangeModel
    {
        Boolean UseRange { get; }
        String RangeHead { get; }
        String RangeTail { get; }
    }
}
