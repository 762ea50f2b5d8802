using Xunit;

namespace ConfigService.Tests
{
    public class SnmpAgentTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public SnmpAgentTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void AgentV1AndV3AreSetAndReadBackAndSnmpdConfFollows()
        {
            var result = _service.Module(
                "Set-MibeZaSnmpAgentV1 -IsActive $true -Community hubread",
                "Set-MibeZaSnmpAgentV3 -IsActive $true -Username monitor -AuthenticationType SHA1 -AuthenticationPassphrase authpass1 -PrivacyType AES128 -PrivacyPassphrase privpass1",
                "$v1 = Get-MibeZaSnmpAgentV1; $v3 = Get-MibeZaSnmpAgentV3",
                "\"$($v1.IsActive) $($v1.Communitystring) $($v3.IsActive) $($v3.Username) $($v3.AuthenticationType) $($v3.PrivacyType)\"");
            var snmpd = _service.Device("/var/dalroto/snmpd.conf");

            Assert.Equal("", result.Err);
            Assert.Equal("True hubread True monitor SHA AES\n", result.Out);
            Assert.Contains("rocommunity hubread default -V systemonly", snmpd);
            Assert.Contains("createUser monitor SHA \"authpass1\" AES \"privpass1\"", snmpd);
            Assert.Contains("{ path = systemctl, argsQuoted = restart snmpd }", _service.Log);
        }

        [Fact]
        public void BlankCredentialsAreRefusedWithTheModulesText()
        {
            var result = _service.Module(
                "try { Set-MibeZaSnmpAgentV1 -IsActive $true -ErrorAction Stop } catch { $_.Exception.Message }",
                "try { Set-MibeZaSnmpAgentV3 -IsActive $true -ErrorAction Stop } catch { $_.Exception.Message }");

            Assert.Equal("The global SNMP settings lack the community.\nThe global SNMP settings lack the user name.\n", result.Out);
        }
    }
}
