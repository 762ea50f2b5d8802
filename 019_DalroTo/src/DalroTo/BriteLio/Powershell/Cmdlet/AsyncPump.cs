using System;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace DalroTo.BriteLio.Powershell.Cmdlet
{
    /// <summary>
    /// Runs an async cmdlet stage to its end on the calling thread, so its Write* calls reach
    /// PowerShell from the pipeline thread.
    /// </summary>
    public static class AsyncPump
    {
        public static void Run(Func<Task> func) => AsyncContext.Run(func);
    }
}
