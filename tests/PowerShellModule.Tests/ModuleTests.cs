/*
 * Checks the imported module's cmdlet list and its local settings through pwsh scripts. Each
 * script runs in its own new process and home folder, so every test starts from the defaults.
 * Values written by the Set- cmdlets are read back by the Get- cmdlets within the same script.
 * Refused values must give a validation message and leave the earlier value in place.
 */
using System.Linq;
using Xunit;

namespace PowerShellModule.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void ImportListsEveryCmdletWithGetRenbeZo()
        {
            // The names are joined by commas into one output line, so trimming the newline and
            // splitting on commas gives the array.
            var names = Pwsh.Run("(Get-Command -Module BriteLio.Powershell -CommandType Cmdlet).Name -join ','").Out.Trim().Split(',');

            // The module has exactly 83 cmdlets. Adding or removing one changes this count.
            Assert.Equal(83, names.Length);
            Assert.Contains("Get-RenbeZo", names);
            Assert.Contains("Set-MibeZaUri", names);
        }

        [Fact]
        public void LocalSettingsStartAtTheirDefaultsAndReadBackWhatIsSet()
        {
            var result = Pwsh.Run(string.Join("\n",
                "\"before=$(Get-MibeZaLanguage) $(Get-MibeZaProxy) $(Get-MibeZaRequestTimeout) $(Get-MibeZaServerCertificateValidation)\"",
                "Set-MibeZaUri http://127.0.0.1:8080",
                "Set-MibeZaLanguage de",
                "Set-MibeZaProxy http://127.0.0.1:18100",
                "Set-MibeZaRequestTimeout 42",
                "Set-MibeZaServerCertificateValidation AcceptAlways",
                "\"after=$(Get-MibeZaUri) $(Get-MibeZaLanguage) $(Get-MibeZaProxy) $(Get-MibeZaRequestTimeout) $(Get-MibeZaServerCertificateValidation)\""));

            // An empty error stream means none of the Get or Set calls in the script wrote an
            // error.
            Assert.Equal("", result.Err);
            // The defaults are language en, proxy none, timeout 5 and certificate validation 0.
            // The URI is only printed afterwards.
            Assert.Contains("before=en none 5 0\n", result.Out);
            // The trailing newline anchors the match to the end of the line, and AcceptAlways
            // reads back as 1.
            Assert.Contains("after=http://127.0.0.1:8080 de http://127.0.0.1:18100 42 1\n", result.Out);
        }

        [Fact]
        public void RefusedValuesGiveTheModulesTextAndLeaveTheSettingAlone()
        {
            var lines = Pwsh.Run(string.Join("\n",
                "Set-MibeZaUri http://127.0.0.1:8080",
                "try { Set-MibeZaUri 127.0.0.1:8080 -ErrorAction Stop } catch { \"uri: $($_.Exception.Message)\" }",
                "try { Set-MibeZaLanguage fr -ErrorAction Stop } catch { \"language: $($_.Exception.Message)\" }",
                "\"kept: $(Get-MibeZaUri) $(Get-MibeZaLanguage)\"",
                "try { Set-MibeZaTimeServer -Server 'bad host!' -ErrorAction Stop } catch { \"en: $($_.Exception.Message)\" }",
                "Set-MibeZaLanguage de",
                "try { Set-MibeZaTimeServer -Server 'bad host!' -ErrorAction Stop } catch { \"de: $($_.Exception.Message)\" }"))
                .Out.Split('\n');

            // The message names the refused field (SetUri, SetLanguage), not the value that was
            // given.
            Assert.Contains("uri: The field SetUri is invalid.", lines);
            Assert.Contains("language: The field SetLanguage is invalid.", lines);
            // Both failed calls left the earlier URI and the default language en untouched.
            Assert.Contains("kept: http://127.0.0.1:8080 en", lines);
            // A hub command translates its validation keys; German has no texts yet, so English stands in.
            Assert.Contains("en: The value is neither a DNS name nor an IPv4 or IPv6 address.", lines);
            // With the language set to de, the same English text comes back.
            Assert.Contains("de: The value is neither a DNS name nor an IPv4 or IPv6 address.", lines);
        }
    }
}
