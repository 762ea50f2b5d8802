/*
 * Value type that carries one command's outcome: command text, captured output and errors, exit
 * code and elapsed time. ToString shows only the text lengths.
 */
namespace BriteLio.Common.Hosting
{
    public struct ShellResult
    {
        public override string ToString()
        {
            return $"ExitCode: {ExitCode}, Out: {Output?.Length}, Err: {Errors?.Length}, Command: {Command}";
        }

        public string Command { get; set; }
        public string Output { get; set; }
        public string Errors { get; set; }
        public int ExitCode { get; set; }
        public long TimeElapsed { get; set; }
    }
}
