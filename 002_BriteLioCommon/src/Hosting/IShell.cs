namespace BriteLio.Common.Hosting
{
    public interface IShell
    {
        RunEnvironment Environment { get; }
        /// <summary>
        /// To keep passwords out of logs, pass them through the overload that takes noLoggingArgs.
        /// </summary>
        ShellResult RunCommand(string path, params string[] args);

        /// <summary>
        /// Runs the specified command on the operating system shell
        /// </summary>
        /// <param name="path">Path to the command to run</param>
        /// <param name="args">The arguments to pass to the command</param>
        /// <param name="noLoggingArgs">Arguments that shouldn't be logged (e.g. passwords)</param>
        /// <returns>Returns success status of the command</returns>
        ShellResult RunCommand(string path, string[] args, string[] noLoggingArgs);
    }
}
