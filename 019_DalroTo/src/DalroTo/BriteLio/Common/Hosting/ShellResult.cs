/*
 * Value type holding a command line, its captured output and error text, and its exit code.
 * ToString shows the lengths of output and errors, not their content.
 */
namespace DalroTo.BriteLio.Common.Hosting
{
    internal struct ShellResult
    {
        public string Command { get; set; }
        public string Output { get; set; }
        public string Errors { get; set; }
        public int ExitCode { get; set; }
        public long TimeElapsed { get; set; }

        public override string ToString()
        {
            return $"ExitCode: {ExitCode}, Out: {Output?.Length}, Err: {Errors?.Length}, Command: {Command}";
        }
    }
}
