/*
 * Checks password changes and the hidden flag through the module, reading the device files the
 * service writes to confirm what it stored.
 */
using Xunit;

namespace ConfigService.Tests
{
    public class SecurityTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public SecurityTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void PasswordChangesOnlyWithTheRightOldPassword()
        {
            // The order matters. A wrong old password fails and print4life succeeds; after that,
            // print4life is refused as the old password and newpass123 works. Each try/catch turns
            // a refusal into a line of output.
            var lines = _service.Module(
                "try { Set-MibeZaPassword wrongpass1 newpass123 newpass123 -ErrorAction Stop } catch { \"wrong: $($_.Exception.Message)\" }",
                "Set-MibeZaPassword print4life newpass123 newpass123",
                "try { Set-MibeZaPassword print4life other12345 other12345 -ErrorAction Stop } catch { \"old: $($_.Exception.Message)\" }",
                "Set-MibeZaPassword newpass123 other12345 other12345",
                "'done'").Out.Split('\n');

            Assert.Contains("wrong: The old password is wrong.", lines);
            Assert.Contains("old: The old password is wrong.", lines);
            Assert.Contains("done", lines);
            // After the two changes, the stored authentication file no longer contains the first
            // password.
            Assert.DoesNotContain("print4life", _service.Device("/var/dalroto/Authentication.json"));
        }

        [Fact]
        public void IsHiddenRoundTripsAndReachesTheDevice()
        {
            var result = _service.Module(
                "Set-MibeZaIsHidden -IsHidden $true", "\"on=$((Get-MibeZaIsHidden).IsHidden)\"",
                "Set-MibeZaIsHidden -IsHidden $false", "\"off=$((Get-MibeZaIsHidden).IsHidden)\"");

            Assert.Equal("", result.Err);
            Assert.Contains("on=True", result.Out);
            Assert.Contains("off=False", result.Out);
            // The file holds only the final state, written after the flag was set and then
            // cleared.
            Assert.Equal("300 0", _service.Device("/var/dalroto/config/tpzerod.conf"));
        }
    }
}
