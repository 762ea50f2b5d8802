/*
 * Keeps the command-line arguments still left to process; setting null stores an empty array, so
 * RemainingArgs is never null.
 */
namespace DalroTo.Common.Execution.Plugins
{
    public class ArgsPlugin : Plugin, IArgsTracker
    {
        private string[] _remainingArgs;

        public string[] RemainingArgs
        {
            get => _remainingArgs;
            set => _remainingArgs = value ?? new string[0];
        }

        public ArgsPlugin(params string[] args)
        {
            RemainingArgs = args;
        }
    }
}
