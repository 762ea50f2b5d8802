/*
 * Contract for running external commands: blocking, with a cancellation token, or asynchronously
 * with a timeout. It also covers pinging a host, listing file names in a directory and reading a
 * USB printer's IEEE 1284 identifier.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Common.Hosting
{
    internal interface IShell
    {
        Task<ShellResult> RunnCommandAsync(string path,
                                           CancellationTokenSource ct,
                                           int timeout,
                                           params string[] args);

        ShellResult RunCommand(string path, params string[] args);

        ShellResult RunCommand(string path, CancellationToken ct, params string[] args);

        bool Ping(ref string host);

        IEnumerable<string> GetFileNames(string dirPath);

        string GetIeeeFromUsbPrinter(string devPath);
    }
}
