/*
 * Sets the agent's V1 and V3 settings through the module and checks three things: the values read
 * back, the snmpd.conf the service writes and the snmpd restart it logs. The first two tests share
 * the class's service. The last test starts its own service, so that nothing stored by the others
 * applies.
 */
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
            // Type names are shortened on the way back: SHA1 reads as SHA and AES128 as AES. The
            // same short names reach snmpd.conf.
            Assert.Equal("True hubread True monitor SHA AES\n", result.Out);
            Assert.Contains("rocommunity hubread default -V systemonly", snmpd);
            Assert.Contains("createUser monitor SHA \"authpass1\" AES \"privpass1\"", snmpd);
            Assert.Contains("{ path = systemctl, argsQuoted = restart snmpd }", _service.Log);
        }

        [Fact]
        public void AVersionWithStoredCredentialsIsSwitchedOnAgainWithoutThem()
        {
            // Credentials are given only on the first activation. Switching off and on again
            // without them must reuse what was stored, so the final file still has the ops
            // community and the opsuser entry.
            var result = _service.Module(
                "Set-MibeZaSnmpAgentV1 -IsActive $true -Community ops",
                "Set-MibeZaSnmpAgentV3 -IsActive $true -Username opsuser -AuthenticationType MD5 -AuthenticationPassphrase authpass2 -PrivacyType NONE -PrivacyPassphrase x",
                "Set-MibeZaSnmpAgentV1 -IsActive $false; Set-MibeZaSnmpAgentV3 -IsActive $false",
                "Set-MibeZaSnmpAgentV1 -IsActive $true; Set-MibeZaSnmpAgentV3 -IsActive $true");

            Assert.Equal("", result.Err);
            Assert.Contains("rocommunity ops default", _service.Device("/var/dalroto/snmpd.conf"));
            Assert.Contains("createUser opsuser MD5", _service.Device("/var/dalroto/snmpd.conf"));
        }

        /// <summary>
        /// On a fresh hub, where no V3 user is stored; V1 always has a stored community ("public" by default).
        /// </summary>
        [Fact]
        public void SwitchingOnWithNoCredentialsStoredIsRefusedWithTheModulesText()
        {
            // A fresh service is needed because the class fixture may already hold a V3 user from
            // the other tests.
            using var service = new ConfigServiceProcess();
            var result = service.Module("try { Set-MibeZaSnmpAgentV3 -IsActive $true -ErrorAction Stop } catch { $_.Exception.Message }");

            Assert.Equal("The global SNMP settings lack the user name.\n", result.Out);
        }
    }
}
