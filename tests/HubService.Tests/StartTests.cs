/*
 * Checks how the hub starts under different plugin configurations, each run once with
 * HubProcess.Run in a folder made by HubProcess.ConfigFolder. The cases are -h, no plugins config
 * at all, a log4net plugin with its own layout, and -d against -q. Exit code 1 marks help and a
 * missing config; 0 marks a normal start that ends on its own.
 */
using System.IO;
using Xunit;

namespace HubService.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Type names are in "type, assembly" form, as ConfigFolder writes them into the plugins
        /// config.
        /// </summary>
        const string Log4Net = "DalroTo.Common.Logging.Log4Net.Log4NetPlugin, DalroTo.Common.Logging.Log4Net";
        const string JustPrint = "DalroTo.PersonalPrinting.FollowMe.Plugins.JustPrintPlugin, DalroTo.PersonalPrinting.FollowMe";
        const string Injector = "DalroTo.Common.Execution.Plugins.InjectorPlugin, DalroTo.Common.Execution";

        [Fact]
        public void HelpPrintsDefaultAndConfiguredOptionsAndExits1()
        {
            var dir = HubProcess.ConfigFolder(Injector, JustPrint);
            // -h exits 1 and writes the options to stderr. The list mixes built-in options with
            // those added by the configured plugins.
            var run = HubProcess.Run(dir, "-c", dir, "-h");
            Assert.True(1 == run.ExitCode, run.Err);
            Assert.Contains("--config=VALUE", run.Err);
            Assert.Contains("--quiet", run.Err);
            Assert.Contains("--identity=VALUE", run.Err);
            Assert.Contains("--list", run.Err);
        }

        [Fact]
        public void WithoutPluginsConfigItSaysSoAndExits1()
        {
            // An empty folder is both the working directory and the only place looked in, since no
            // -c is given.
            var empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(empty);
            var run = HubProcess.Run(empty);
            Assert.True(1 == run.ExitCode, run.Err);
            Assert.Contains("No plugins are configured", run.Err);
        }

        [Fact]
        public void ConfigFolderOptionDecidesThePluginsAndLog4NetUsesItsLayout()
        {
            var dir = HubProcess.ConfigFolder(Log4Net);
            // The pattern prefixes every console line with "L4N|". This shows that the plugin read
            // this file's layout.
            File.WriteAllText(Path.Combine(dir, "log4net.config"),
                "<log4net><appender name='c' type='log4net.Appender.ConsoleAppender'><layout type='log4net.Layout.PatternLayout'><param name='ConversionPattern' value='L4N|%c|%m%n' /></layout></appender><root><level value='ALL' /><appender-ref ref='c' /></root></log4net>");
            // The working directory holds no config, so only the -c folder can supply the plugins
            // and log4net.config.
            var cwd = Path.GetTempPath();
            var run = HubProcess.Run(cwd, "-c", dir);
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("L4N|", run.Out);
            // The plugin's name may appear on either stream.
            Assert.Contains("Log4NetPlugin", run.Out + run.Err);
        }

        [Fact]
        public void DebugLogsToStderrAndQuietSilences()
        {
            var dir = HubProcess.ConfigFolder(Injector);
            // -d writes debug logging to stderr, where a RacePlugin line appears. -q suppresses
            // that line.
            var debug = HubProcess.Run(dir, "-c", dir, "-d");
            Assert.Equal(0, debug.ExitCode);
            Assert.Contains("RacePlugin", debug.Err);

            var quiet = HubProcess.Run(dir, "-c", dir, "-q");
            Assert.Equal(0, quiet.ExitCode);
            Assert.DoesNotContain("RacePlugin", quiet.Err);
        }
    }
}
