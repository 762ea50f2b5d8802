/*
 * Round-trips the global SNMP settings and the proxy switch through the module. The second test
 * checks that the proxy's group appears in snmpd.conf once the V3 agent is on.
 */
using Xunit;

namespace ConfigService.Tests
{
    public class SnmpManagerTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public SnmpManagerTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void GlobalSettingsAndProxyRoundTrip()
        {
            var result = _service.Module(
                "Set-MibeZaSnmpGlobal -EnableGlobalSnmp $true -Username reader -AuthenticationType MD5 -AuthenticationPassphrase authpass1 -PrivacyType DES -PrivacyPassphrase privpass1",
                "Set-MibeZaSnmpProxy -IsEnabled $true",
                "$g = Get-MibeZaSnmpGlobal",
                "\"$($g.EnableGlobalSnmp) $($g.SelectedSnmpVersion) $($g.Username) $($g.AuthenticationType) $($g.PrivacyType) $($g.PrivacyPassphrase) $($g.Communitystring)\"",
                "(Get-MibeZaSnmpProxy).Enabled",
                "Set-MibeZaSnmpGlobal -EnableGlobalSnmp $true -Community floor2",
                "Set-MibeZaSnmpProxy -IsEnabled $false",
                "$g = Get-MibeZaSnmpGlobal",
                "\"$($g.SelectedSnmpVersion) $($g.Communitystring) $($g.Username)\"",
                "(Get-MibeZaSnmpProxy).Enabled");

            Assert.Equal("", result.Err);
            // Giving V3 credentials selects V3 while the community stays public. Giving only a
            // community afterwards switches to V1 and keeps the stored username reader.
            Assert.Equal("True V3 reader MD5 DES privpass1 public\nTrue\nV1 floor2 reader\nFalse\n", result.Out);
        }

        [Fact]
        public void TheProxyGrantsItsGroupWithTheV3AgentAlone()
        {
            var result = _service.Module(
                "Add-MibeZaPrinter -Name Proxied -Backend Tcp -Computer 127.0.0.1",
                "Set-MibeZaSnmpProxy -IsEnabled $true",
                "Set-MibeZaSnmpAgentV3 -IsActive $true -Username monitor -AuthenticationType SHA1 -AuthenticationPassphrase authpass1 -PrivacyType AES128 -PrivacyPassphrase privpass1");

            Assert.Equal("", result.Err);
            // This test switches on only the V3 agent, yet the proxy group line is written.
            Assert.Contains("group proxygroup v2c proxyuser", _service.Device("/var/dalroto/snmpd.conf"));
        }
    }
}
