using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

namespace ConfigService.Tests
{
    public class PersonalPrintingTests : IClassFixture<ConfigServiceProcess>
    {
        const int ServerPort = 18610;
        /// <summary>
        /// Both tests read this follow-me config under the device root, and the hub is pointed at
        /// its folder.
        /// </summary>
        const string FollowMeConfig = "/var/dalroto/MibeZaPP/DalroTo.PersonalPrinting.FollowMe.Models.FollowMeConfig-default.config";
        static readonly string HubDir = Path.Combine(ConfigServiceProcess.Root, "006_DalroToPersonalPrintingHubServic", "bin", ConfigServiceProcess.Configuration, "net48");
        static readonly string PrintServer = Path.Combine(ConfigServiceProcess.Root, "stubs", "PrintServer", "bin", ConfigServiceProcess.Configuration, "net48", "PrintServer.exe");

        private readonly ConfigServiceProcess _service;

        public PersonalPrintingTests(ConfigServiceProcess service) => _service = service;

        /// <summary>
        /// The hub service reads the follow-me config the service writes, and lists alice's jobs
        /// from the print-server stand-in with the PIN and printer set through the module; the
        /// service asks the same server for its version.
        /// </summary>
        [Fact]
        public void TheHubServicePrintsFromTheServerSetHereAndTheServiceChecksItsVersion()
        {
            var server = Process.Start(new ProcessStartInfo("mono", $"\"{PrintServer}\" {ServerPort} 4321 alice=report.pdf,memo.txt") { RedirectStandardOutput = true });
            try
            {
                // Reading the first line blocks until the server is ready, before any script talks
                // to it.
                Assert.StartsWith("Listening", server.StandardOutput.ReadLine());
                var result = _service.Module(
                    $"Set-MibeZaPPConfiguration -ServerUri http://127.0.0.1:{ServerPort}/ -Password 4321 -IsActive $true -JobHandlingMode OneByOne -ValidateServerCertificate $false",
                    "Set-MibeZaPPSeat -JobHandlingMode AllAtOnce | Out-Null",
                    "Set-RenbeZo -PrinterId 2 -Comment desk | Out-Null",
                    "Get-RenbeZo | % { \"service=$($_.ServerUri) $($_.Pin) $($_.PrinterId) $($_.Comment)\" }");
                // The last -c folder is the device root's MibeZaPP folder, where the service has
                // just written the follow-me config.
                var hub = Process.Start(new ProcessStartInfo("mono", $"DalroTo.PersonalPrinting.HubService.exe -c Config -c Config/JustPrint -c {_service.DeviceRoot}/var/dalroto/MibeZaPP -l -i alice")
                    { WorkingDirectory = HubDir, RedirectStandardOutput = true, RedirectStandardError = true });
                // Standard error is drained in the background so that a full pipe cannot block the
                // hub while its stdout is read to the end.
                hub.StandardError.ReadToEndAsync();
                var listed = hub.StandardOutput.ReadToEnd();
                hub.WaitForExit();
                // The config is fetched as JSON and posted back unchanged to ask the same server
                // for its version.
                var config = _service.Http.GetStringAsync("PersonalPrinting/GetConfig").Result;
                var versions = _service.Http.PostAsync("PersonalPrinting/GetVersions", new StringContent(config, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;

                Assert.Equal("", result.Err);
                Assert.Equal($"service=http://127.0.0.1:{ServerPort}/ 4321 2 desk\n", result.Out);
                Assert.Contains("<JobHandlingMode>AllAtOnce</JobHandlingMode>", _service.Device(FollowMeConfig));
                Assert.Equal("Job 1: report.pdf\nJob 2: memo.txt\n", listed);
                Assert.Equal("GetJobList alice printer 2: report.pdf, memo.txt", server.StandardOutput.ReadLine());
                Assert.Contains($"\"url\":\"http://127.0.0.1:{ServerPort}/\",\"users\":\"1\",\"api\":\"1.0.0.0\",\"error\":null", versions);
            }
            finally
            {
                // The server is killed in finally, so a failed assertion does not leave it running
                // on the port.
                server.Kill();
                server.WaitForExit();
            }
        }

        [Fact]
        public void ThePpTypeFollowsThePipelineAndPullPrintingReachesTheFollowMeConfig()
        {
            // The type is set first by name and then by a piped enum value, which exercises both
            // parameter forms; the later value is the one read back.
            var result = _service.Module(
                "Set-MibeZaPpType -Type DalroTo",
                "[BriteLio.Transport.Models.PersonalPrinting.PersonalPrintingType]'Ezeep' | Set-MibeZaPpType",
                "\"type=$(Get-MibeZaPpType)\"",
                "Set-MibeZaPullPrintingConfiguration -IsActive $true -JobHandlingMode PrintWhilePresent -Password pull123",
                "$p = Get-MibeZaPullPrintingConfiguration",
                "\"pull=$($p.IsActive) $($p.PpType) $($p.JobHandlingMode) $($p.Password)\"",
                "\"environment=$((Get-MibeZaEzeepEnvironment).PullPrintingUrl)\"");

            Assert.Equal("", result.Err);
            // Pull printing takes the type set above and points the follow-me config at that
            // environment's pull printing URL, with the password stored as its PIN.
            Assert.Equal("type=Ezeep\npull=True Ezeep PrintWhilePresent pull123\nenvironment=https://pp2.ezeep.com/\n", result.Out);
            var config = _service.Device(FollowMeConfig);
            Assert.Contains("<Pin>pull123</Pin>", config);
            Assert.Contains("<ServerUri>https://pp2.ezeep.com/</ServerUri>", config);
            Assert.Contains("<JobHandlingMode>PrintWhilePresent</JobHandlingMode>", config);
            // Switching pull printing on also writes ENABLED=true into the tphubpp.default file
            // beside the follow-me config.
            Assert.StartsWith("ENABLED=true", _service.Device("/var/dalroto/MibeZaPP/tphubpp.default").Trim());
        }
    }
}
