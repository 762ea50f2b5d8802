/*
 * Entry point that passes arguments to App's CLI run and returns its exit code.
 */
using DalroTo.Common.Execution;

namespace DalroTo.PersonalPrinting.HubService
{
    public class Service
    {
        /// <summary>
        /// The using block disposes App after the run, even if it throws.
        /// </summary>
        public static int Main(string[] args) { using (var app = new App()) return app.RunCLIWithDefaultPlugins(args); }
    }
}
