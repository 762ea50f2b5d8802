using Serilog;
using Serilog.Core;

namespace BriteLio.Common.Logging
{
    /// <summary>
    /// The constructors of SerilogService: every handler writes through one logger to the console,
    /// at Information and above, labelled with the type it was made for.
    /// </summary>
    internal partial class SerilogService
    {
        private static readonly Logger Root = new LoggerConfiguration()
            .WriteTo.Console(outputTemplate: "{Timestamp:HH:mm:ss} {Level:u3} {Message:lj}{NewLine}{Exception}")
            .CreateLogger();

        public SerilogService() : this("BriteLio.Config")
        {
        }

        public SerilogService(string type)
        {
            _log = Root;
            _type = type;
        }
    }
}
