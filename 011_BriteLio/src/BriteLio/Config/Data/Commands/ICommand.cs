/*
 * A command run with a cancellation token and a timeout that can be set.
 */
using System;
using System.Threading;

namespace BriteLio.Config.Data.Commands
{
    public interface ICommand
    {
        TimeSpan TimeOut { get; set; }
        void Execute(CancellationToken token);
    }
}
