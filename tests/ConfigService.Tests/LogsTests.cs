/*
 * Checks the logging settings through the files they write on the device. Verbosity and a remote
 * syslog address go into an rsyslog config, a remote logging token is turned into the promtail
 * config, and the log file is exported and then cleared. Each setting is also read back through
 * its get command.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace ConfigService.Tests
{
    public class LogsTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public LogsTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void VerbosityAndRemoteSyslogAddressGoIntoTheSyslogConfig()
        {
            var result = _service.Module(
                "Set-MibeZaLogVerbosity Debug", "Set-MibeZaRemoteSyslogAddress udp://127.0.0.1:5514",
                "$c = Get-MibeZaLogVerbosity", "\"$($c.Verbosity) $((Get-MibeZaRemoteSyslogAddress).RemoteSyslogAddress)\"");

            Assert.Equal("", result.Err);
            Assert.Equal("All udp://127.0.0.1:5514\n", result.Out);
            var conf = _service.Device("/etc/rsyslog.d/51-mibeza.conf");
            // The log file path is written with the device root in front, as the service sees its
            // device tree.
            Assert.Contains("lpr.debug -" + _service.DeviceRoot + "/var/log/mibeza.log", conf);
            Assert.Contains("*.notice;auth,authpriv.none @127.0.0.1:5514", conf);
        }

        [Fact]
        public void PromtailTokenInstallsTheRemoteLoggingAndABadOneIsRefused()
        {
            var json = "{\"ca\":\"CA-PEM\",\"cert\":\"CERT-PEM\",\"key\":\"KEY-PEM\",\"supportCaseNumber\":\"4711\"}";
            // The token is the base64 form of a JSON object with ca, cert, key and
            // supportCaseNumber fields. The case number is expected to reappear in the promtail
            // config.
            var token = Convert.ToBase64String(Encoding.ASCII.GetBytes(json));
            // A token file that does not exist fails and leaves the earlier token in place. A
            // token with the wrong content is refused with a format message.
            var result = _service.Module(
                $"Set-MibeZaPromtail -RemoteLoggingToken {token}", "\"token=$((Get-MibeZaPromtail).RemoteLoggingToken)\"",
                "try { Set-MibeZaPromtail -PromtailFilePath /nonexistent/promtail.token -ErrorAction Stop } catch { \"missing\" }",
                "\"kept=$((Get-MibeZaPromtail).RemoteLoggingToken)\"",
                "try { Set-MibeZaPromtail -RemoteLoggingToken bm90IGpzb24= -ErrorAction Stop } catch { \"bad: $($_.Exception.Message)\" }");
            // Each line is checked with Contains, so the order of the lines does not matter. The
            // length check prints the whole output and errors if almost nothing came out.
            var lines = result.Out.Split('\n');

            Assert.True(lines.Length > 1, result.Out + result.Err);
            Assert.Contains("token=" + token, lines);
            Assert.Contains("bad: The remote logging token has an invalid format.", lines);
            Assert.Contains("missing", lines);
            Assert.Contains("kept=" + token, lines);
            Assert.Contains("case: \"4711\"", _service.Device("/etc/promtail/config.yml"));
        }

        [Fact]
        public void LogFileIsExportedAndCleared()
        {
            var saved = Path.Combine(_service.DeviceRoot, "exported.log");
            var result = _service.Module($"Export-MibeZaLogFile -Path {saved}", "Clear-MibeZaLogFile");

            Assert.Equal("", result.Err);
            Assert.Contains("job 1 printed on m0001", File.ReadAllText(saved));
            // Clearing empties the service's own log file and also shows a logrotate run in the
            // service's log.
            Assert.Equal("", _service.Device("/var/log/mibeza.log"));
            Assert.Contains("path = logrotate", _service.Log);

            // A syslog file placed in var/log is emptied by the next clear as well. It is deleted
            // afterwards so it does not remain in the device tree shared by the class.
            var syslog = Path.Combine(_service.DeviceRoot, "var/log/syslog");
            File.WriteAllText(syslog, "external line\n");
            var external = _service.Module("Clear-MibeZaLogFile");
            Assert.Equal("", external.Err);
            Assert.Equal("", File.ReadAllText(syslog));
            File.Delete(syslog);
        }
    }
}
