using System;
using System.Linq;
using Xunit;

namespace PowerShellModule.Tests
{
    [CollectionDefinition("Cloud")]
    public class CloudCollection : ICollectionFixture<CloudFixture>
    {
    }

    /// <summary>
    /// The remote mode (-ConnectorName, -ConnectorSerial, -ConnectorId and Remove-MibeZaClaimEzpHub):
    /// the login tool's token, the connector API stand-in and the configuration service, each pwsh run
    /// in a fresh home.
    /// </summary>
    [Collection("Cloud")]
    public class RemoteModeTests
    {
        private readonly CloudFixture cloud_;

        public RemoteModeTests(CloudFixture cloud)
        {
            cloud_ = cloud;
        }

        private const string CacheDir = "$cache = Join-Path ([Environment]::GetFolderPath('LocalApplicationData')) ezeep\n";

        /// <summary>
        /// The configuration service answers with this machine's clock.
        /// </summary>
        private static void AssertHubTime(string output)
        {
            var line = output.Split('\n').Single(l => l.StartsWith("time="));
            var time = DateTime.Parse(line.Substring(5), null, System.Globalization.DateTimeStyles.RoundtripKind).ToUniversalTime();
            Assert.InRange((DateTime.UtcNow - time).TotalSeconds, -5, 60);
        }

        [Fact]
        public void GetTimeByConnectorNameReachesTheHubAtItsManagementUrl()
        {
            var run = Pwsh.Run(cloud_.Connectors() + "\"time=$((Get-MibeZaTime -ConnectorName hub1 -ErrorAction Stop).Time.ToString('o'))\"");

            Assert.True(run.Err == "", run.Err);
            AssertHubTime(run.Out);
        }

        [Fact]
        public void ExpiredTokenIsRefreshedByTheLoginToolAndTheCallSucceeds()
        {
            var run = Pwsh.Run(cloud_.Connectors(null, "--expire-once") + "$t = Get-MibeZaTime -ConnectorName hub1 -Verbose -ErrorAction Stop 4>&1\n$t | Where-Object { $_ -is [string] -or $_ -is [Management.Automation.VerboseRecord] } | ForEach-Object { \"said=$_\" }\n\"time=$(($t | Where-Object Time).Time.ToString('o'))\"");

            Assert.True(run.Err == "", run.Err);
            var said = run.Out.Split('\n').Where(l => l.StartsWith("said=")).ToList();
            Assert.Equal(1, said.Count(l => l == "said=HttpStausCode: 401"));
            Assert.Equal(1, said.Count(l => l == "said=Starting ezwinlogin tool to get token."));
            AssertHubTime(run.Out);
        }

        [Fact]
        public void RemoveClaimByIdOrBySerialDeletesTheConnector()
        {
            var settings = cloud_.Connectors();
            var run = Pwsh.Run(settings + string.Join("\n",
                "Remove-MibeZaClaimEzpHub -Serial SN-2 -ErrorAction Stop",
                $"Remove-MibeZaClaimEzpHub -Id {CloudFixture.Id(3)} -ErrorAction Stop",
                "try { Remove-MibeZaClaimEzpHub -Serial SN-2 -ErrorAction Stop } catch { \"again: $($_.Exception.Message)\" }",
                "(Invoke-RestMethod $settings.EzpConnectorApi -Headers @{ Authorization = 'Bearer any' }).results | ForEach-Object { \"left=$($_.readable_name)\" }"));

            Assert.True(run.Err == "", run.Err);
            Assert.Equal(new[] { "left=hub1" }, run.Out.Split('\n').Where(l => l.StartsWith("left=")));
            Assert.Contains("again: Connector not found.", run.Out);
        }

        /// <summary>
        /// A cached token younger than 55 minutes is used as it is; an older one is replaced by the
        /// login tool's. Remove-MibeZaClaimEzpHub -Serial reads the cached token before it judges it.
        /// </summary>
        [Theory]
        [InlineData(10, true)]
        [InlineData(120, false)]
        public void CachedTokenIsKeptFor55Minutes(int minutesOld, bool kept)
        {
            var created = DateTime.UtcNow.AddMinutes(-minutesOld).ToString("o");
            var run = Pwsh.Run(cloud_.Connectors() + CacheDir + string.Join("\n",
                "New-Item -ItemType Directory $cache -Force | Out-Null",
                $"Set-Content (Join-Path $cache token.json) '{{\"AccessToken\":\"cached\",\"Created\":\"{created}\"}}'",
                "Remove-MibeZaClaimEzpHub -Serial SN-1 -ErrorAction Stop",
                "\"token=$((Get-Content (Join-Path $cache token.json) | ConvertFrom-Json).AccessToken)\""));

            Assert.True(run.Err == "", run.Err);
            var token = run.Out.Split('\n').Single(l => l.StartsWith("token=")).Substring(6);
            Assert.Equal(kept, token == "cached");
            Assert.NotEmpty(token);
        }

        /// <summary>
        /// A 404 from a cached management_url makes the module read the connectors anew and try the
        /// fresh url; a url that stays wrong ends in an error after three tries, and a hub that can't be
        /// reached in the call's own error. Each record piped into a command gets its own three tries.
        /// </summary>
        [Fact]
        public void NotFoundRereadsTheManagementUrlAndAFailingHubEndsInItsError()
        {
            var settings = cloud_.Connectors("[" +
                $"{{\"id\":\"{CloudFixture.Id(1)}\",\"readable_name\":\"hub1\",\"management_url\":\"{CloudFixture.Hub}\"}}," +
                $"{{\"id\":\"{CloudFixture.Id(2)}\",\"readable_name\":\"gone\",\"management_url\":\"{CloudFixture.Hub}/gone\"}}," +
                $"{{\"id\":\"{CloudFixture.Id(3)}\",\"readable_name\":\"offline\",\"management_url\":\"http://127.0.0.1:18509\"}}]");
            var run = Pwsh.Run(settings + CacheDir + string.Join("\n",
                "New-Item -ItemType Directory $cache -Force | Out-Null",
                $"Set-Content (Join-Path $cache connectors.json) '[{{\"id\":\"{CloudFixture.Id(1)}\",\"readable_name\":\"hub1\",\"management_url\":\"{CloudFixture.Hub}/moved\"}}]'",
                "\"time=$((Get-MibeZaTime -ConnectorName hub1 -ErrorAction Stop).Time.ToString('o'))\"",
                "try { Get-MibeZaTime -ConnectorName gone -Verbose -ErrorAction Stop 4>&1 | ForEach-Object { \"said=$_\" } } catch { \"failed: $($_.Exception.Message)\" }",
                "try { Get-MibeZaTime -ConnectorName offline -ErrorAction Stop } catch { \"offline: $($_.Exception.Message)\" }",
                "$session = [DalroTo.BriteLio.Powershell.Cmdlet.Local.EzeepGateway.EzpSession]::Instance",
                $"try {{ 'a','b','c' | ForEach-Object {{ if ($_ -eq 'c') {{ $session.Connectors | ForEach-Object {{ $_.ManagementUrl = '{CloudFixture.Hub}/moved' }} }}; $_ }} | Get-MibeZaTaskResult -ConnectorName hub1 -ErrorAction Stop | ForEach-Object {{ \"piped=$($_.TaskId)\" }} }} catch {{ \"piped: $($_.Exception.Message)\" }}"));

            AssertHubTime(run.Out);
            var lines = run.Out.Split('\n');
            Assert.Equal(3, lines.Count(l => l == "said=HttpStausCode: 404"));
            Assert.Contains(lines, l => l.StartsWith("failed: ") && l.Contains("404"));
            Assert.Contains(lines, l => l.StartsWith("offline: Call failed.") && l.Contains("127.0.0.1:18509"));
            // Each piped record gets its own tries: the third one, sent to a url that moved since the
            // first, reads the connectors anew too.
            Assert.Equal(new[] { "piped=a", "piped=b", "piped=c" }, lines.Where(l => l.StartsWith("piped")));
        }
    }
}
