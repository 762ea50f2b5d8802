/*
 * A unit of work run with a cancellation token under a settable time-out.
 */
#region using

using System;
using System.Threading;

#endregion

namespace DalroTo.BriteLio.Config.Data.Commands
{
    public interface ICommand
    {
        TimeSpan TimeOut { get; set; }
        void Execute(CancellationToken token);
    }
}
