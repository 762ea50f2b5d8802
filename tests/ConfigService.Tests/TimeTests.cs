/*
 * Sets the time server and the clock through the module, then checks the NTP config and the
 * commands the service logs.
 */
using Xunit;

namespace ConfigService.Tests
{
    public class TimeTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public TimeTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void TimeServerGoesIntoTheNtpConfigAndReadsBack()
        {
            var result = _service.Module("Set-MibeZaTimeServer pool.example -MinPoll 4 -MaxPoll 10", "\"server=$((Get-MibeZaTimeServer).TimeServer)\"");

            Assert.Equal("", result.Err);
            Assert.Contains("server=pool.example\n", result.Out);
            var ntp = _service.Device("/etc/ntp.conf");
            Assert.Contains("server pool.example minpoll 4 maxpoll 10 iburst", ntp);
            // The server line gets the poll bounds and iburst. The pool line is kept with the same
            // bounds but commented out.
            Assert.Contains("#pool 0.pool.ntp.example minpoll 4 maxpoll 10 iburst", ntp);
        }

        [Fact]
        public void SetTimeRunsTheClockCommandInUtcAndKeepsTheTimeServer()
        {
            var result = _service.Module(
                "Set-MibeZaTimeServer keep.example",
                "Set-MibeZaTime -SystemTime ([datetime]::SpecifyKind([datetime]'2026-01-02 03:04:05', 'Utc'))",
                "\"server=$((Get-MibeZaTimeServer).TimeServer)\"");

            Assert.Equal("", result.Err);
            Assert.Contains("server=keep.example\n", result.Out);
            // The UTC time is passed to date with a +0 offset, and the hardware clock is saved
            // afterwards. Setting the time leaves the time server set on the line before
            // unchanged.
            Assert.Contains("path = date, argsQuoted = --set \"2026-01-02 03:04:05+0\"", _service.Log);
            Assert.Contains("path = /sbin/fake-hwclock, argsQuoted = save", _service.Log);
        }
    }
}
