/*
 * Base for shells. The public RunCommand overloads reject a blank path and hand off to the
 * abstract RunCommandIntern overloads. RunnCommandAsync runs the cancellable overload on a task
 * whose token is linked to the caller's and can carry a timeout. Subclasses supply ping, file
 * listing and printer lookup, and can use QuoteArg to build command lines. Each instance gets its
 * own log handler and the shared RunEnvironment.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Common.Hosting
{
    internal abstract class ShellBase : IShell
    {
        /// <summary>
        /// Log categories that subclasses pass to Log.Write for process start, stop, kill and
        /// errors.
        /// </summary>
        protected enum L
        {
            DEBUG,
            Start,
            Error,
            Stop,
            Kill
        }

        protected readonly ILogHandler Log;
        public RunEnvironment Environment { get; }

        protected ShellBase(ILogService logSvc)
        {
            Log = logSvc.GetHandler(this);
            Environment = RunEnvironment.Instance;
        }

        protected const int Timeout = 60000;

        /// <summary>
        /// Escapes each backslash and double quote with a backslash, and wraps the whole argument
        /// in double quotes if it contains a space, tab, CR or LF. For example, say "hi" becomes
        /// "say \"hi\"". An empty argument returns an empty string with no quotes.
        /// </summary>
        protected virtual string QuoteArg(string arg)
        {
            var builder = new StringBuilder();
            var quote = false;

            foreach (var c in arg)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append("\\\\");
                        continue;
                        
                    case '\"':
                        builder.Append("\\\"");
                        continue;
                        
                    case '\n':
                    case '\r':
                    case '\t':
                    case ' ':
                        
                        // we have to quote it
                        quote = true;
                        builder.Append(c);
                        continue;
                }
                
                builder.Append(c);
            }

            if (quote)
            {
                builder.Insert(0, '\"');
                builder.Append('\"');
            }

            return builder.ToString();
        }


        // command

        protected abstract ShellResult RunCommandIntern(string path, string[] args);
        protected abstract ShellResult RunCommandIntern(string path, CancellationToken ct, string[] args);

        public async Task<ShellResult> RunnCommandAsync(string path,
                                                        CancellationTokenSource ct,
                                                        int timeout,
                                                        params string[] args)
        {
            // Runs the command on a pool thread; ct and a positive timeout (milliseconds) cancel it.
            using (var cts = ct != null
                       ? CancellationTokenSource.CreateLinkedTokenSource(ct.Token)
                       : new CancellationTokenSource())
            {
                if (timeout > 0)
                {
                    cts.CancelAfter(timeout);
                }

                // The await stays inside the using block, so the linked source is disposed only
                // after the command returns. When the timeout fires, RealShell kills the process
                // and reports ExitCode -1.
                return await Task.Factory.StartNew(() => RunCommandIntern(path, cts.Token, args));
            }
        }

        public ShellResult RunCommand(string path,
                                      params string[] args)
        {
            // Null, empty and whitespace-only paths are all rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException("path");
            }

            var result = RunCommandIntern(path, args);
            
            return result;
        }

        public ShellResult RunCommand(string path, 
                                      CancellationToken ct,
                                      params string[] args)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException("path");
            }

            var result = RunCommandIntern(path, ct, args);


            return result;
        }

        public abstract bool Ping(ref string host);
        public abstract System.Collections.Generic.IEnumerable<string> GetFileNames(string dirPath);

        public abstract string GetIeeeFromUsbPrinter(string devPath);
    }
}
