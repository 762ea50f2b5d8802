/*
 * Base class for shell implementations that validates the command path and passes it to the
 * subclass's RunCommandIntern overloads. It quotes and escapes arguments and holds the environment
 * taken from RunEnvironment.Instance and a log handler.
 */
using BriteLio.Common.Logging;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace BriteLio.Common.Hosting
{
    public abstract class ShellBase : IShell
    {
        protected enum L
        {
            Result,
            FailedTimeOut,
            DEBUG,
            Start,
            Error,
            Stop,
            Kill
        }

        protected readonly ILogHandler _log;
        protected readonly int timeout = 60000;

        public RunEnvironment Environment { get; protected set; }

        protected ShellBase(ILogService logsvc)
        {
            // T is ShellBase here, so with the SerilogService shown, entries from every subclass
            // are tagged "ShellBase".
            _log = logsvc.GetHandler<ShellBase>(this);
            Environment = RunEnvironment.Instance;
        }

        /// <summary>
        /// Backslashes and double quotes are escaped, and any tab, newline, carriage return or
        /// space wraps the whole result in quotes; for example a b\c becomes "a b\\c", while abc is
        /// returned unchanged.
        /// </summary>
        protected virtual string QuoteArg(string arg)
        {
            if (arg == null) return "";
            if (arg == string.Empty) return "\"\"";

            var sb = new StringBuilder();
            var hasSpace = false;
            foreach (var ch in arg)
            {
                switch (ch)
                {
                    case '\\':
                        sb.Append(@"\\");
                        continue;

                    case '\"':
                        sb.Append("\\\"");
                        continue;

                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        hasSpace = true;
                        sb.Append(ch);
                        continue;

                    default:
                        sb.Append(ch);
                        break;
                }
            }

            if (hasSpace)
            {
                sb.Insert(0, '"');
                sb.Append('"');
            }

            return sb.ToString();
        }

        public virtual ShellResult RunCommand(string path, params string[] args)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                // Whitespace-only paths also raise ArgumentNullException, not only null.
                throw new ArgumentNullException(nameof(path));
            }

            var shellResult = RunCommandIntern(path, args);
            var exitCode = shellResult.ExitCode;

            return shellResult;
        }

        /// <summary>
        /// noLoggingArgs is passed to the subclass unchanged; this overload does no other work.
        /// </summary>
        public virtual ShellResult RunCommand(string path, string[] args, string[] noLoggingArgs = null)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            return RunCommandIntern(path, args, noLoggingArgs);
        }

        protected abstract ShellResult RunCommandIntern(string path, string[] args, string[] noLoggingArgs = null);

        protected abstract ShellResult RunCommandIntern(string path, CancellationToken ct, string[] args);
    }
}
