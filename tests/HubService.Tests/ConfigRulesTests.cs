/*
 * Tests how hub configuration is found and applied: how FolderConfigSource turns names into file
 * names, which of several registered folders answers a load, how stacked -c options on the hub
 * command line are resolved, and that disposing a composed container disposes its singletons.
 */
using System.IO;
using DalroTo.Common.Config;
using DalroTo.Common.Execution;
using DalroTo.Common.Execution.IOC;
using Xunit;

namespace HubService.Tests
{
    public class ConfigRulesTests
    {
        [Fact]
        public void FileNameEscapesEveryCharacterOutsideTheSafeSet()
        {
            // Only '/' here is outside the safe set, so it becomes its character code between
            // equals signs: =47=.
            Assert.Equal("a=47=b-c_d.e f", FolderConfigSource.EscapeFsName("a/b-c_d.e f"));
            // Backtick, '[' and ']' become =96=, =91= and =93=.
            Assert.Equal("T=96=1=91=X=93=-plugins", FolderConfigSource.EscapeFsName("T`1[X]-plugins"));
        }

        [Fact]
        public void FolderRegisteredLastIsSearchedFirstAndMissingFilesFallThrough()
        {
            var first = HubProcess.ConfigFolder("A");
            var second = HubProcess.ConfigFolder("B");
            // A random path that is never created, so this source finds no files even though it is
            // registered last.
            var empty = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var svc = new ConfigService();
            svc.RegisterSource(new FolderConfigSource(first));
            svc.RegisterSource(new FolderConfigSource(second));
            svc.RegisterSource(new FolderConfigSource(empty));

            // The empty folder has no file for plugins, so the lookup falls through to B, which
            // beats A because it was registered later.
            Assert.Equal(new[] { "B" }, svc.Load<TypeConfigCollection>("plugins"));
            Assert.Null(svc.Load<TypeConfigCollection>("other"));
        }

        [Fact]
        public void StackedConfigOptionsLetTheLastFolderDecide()
        {
            var withPlugin = HubProcess.ConfigFolder("DalroTo.Common.Execution.Plugins.InjectorPlugin, DalroTo.Common.Execution");
            var unknown = HubProcess.ConfigFolder("No.Such.Plugin, Nowhere");
            // The folder holding the unknown type comes last and wins, so the hub stops with exit
            // code 1 and names the type.
            var run = HubProcess.Run(Path.GetTempPath(), "-c", withPlugin, "-c", unknown);
            Assert.Equal(1, run.ExitCode);
            Assert.Contains("No.Such.Plugin", run.Err);

            var ok = HubProcess.Run(Path.GetTempPath(), "-c", unknown, "-c", withPlugin);
            Assert.Equal(0, ok.ExitCode);
        }

        private class Held : System.IDisposable
        {
            public bool Disposed;
            public void Dispose() => Disposed = true;
        }

        [Fact]
        public void AComposedContainerDisposedThroughItsInterfaceReleasesItsSingletons()
        {
            IContainer container = new SimpleInjectorCompositor(new App()).Create();
            container.RegisterSingleton<Held, Held>();
            var held = container.Compile().Resolve<Held>();

            container.Dispose();

            Assert.True(held.Disposed);
        }

        [Fact]
        public void UnknownArgumentsAreNotOptionsAndDoNotStopTheRun()
        {
            var dir = HubProcess.ConfigFolder("DalroTo.Common.Execution.Plugins.InjectorPlugin, DalroTo.Common.Execution");
            var run = HubProcess.Run(dir, "-c", dir, "--no-such-option", "loose");
            Assert.Equal(0, run.ExitCode);
        }
    }
}
