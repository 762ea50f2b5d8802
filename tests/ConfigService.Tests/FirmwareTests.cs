using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ConfigService.Tests
{
    /// <summary>
    /// The update server stand-in on 18711 offers 3.3.0 for the device's 3.2.1 (and 4.0.0 for 3.3.0
    /// and later); the service trusts its certificate through SSL_CERT_FILE.
    /// </summary>
    public sealed class FirmwareServerFixture : IDisposable
    {
        /// <summary>
        /// Kept in NAME=value form so it can be passed straight to ConfigServiceProcess as an
        /// environment variable. In .NET configuration the double underscore maps to
        /// Settings:FirmwareUpdateVersionsJsonUri.
        /// </summary>
        public const string VersionsUri = "Settings__FirmwareUpdateVersionsJsonUri=https://127.0.0.1:18711/versions.json";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly StandInProcess Server;
        public readonly ConfigServiceProcess Service;

        public FirmwareServerFixture()
        {
            Directory.CreateDirectory(Folder);
            // Each entry names the range of installed versions it applies to and where its image
            // is downloaded from. The 4.0.0 entry is listed first, so the 3.3.0 answer the tests
            // expect must come from matching the range, not from position.
            File.WriteAllText(Path.Combine(Folder, "versions.json"),
                "[{\"toVersion\":\"4.0.0\",\"minVersion\":\"3.3.0\",\"maxVersion\":\"3.9.9\",\"downloadUrl\":\"https://127.0.0.1:18711/firmware-4.0.0.tgz\"}," +
                "{\"toVersion\":\"3.3.0\",\"minVersion\":\"3.0.0\",\"maxVersion\":\"3.2.9\",\"downloadUrl\":\"https://127.0.0.1:18711/firmware-3.3.0.tgz\"}]");
            File.WriteAllText(Path.Combine(Folder, "image.tgz"), "firmware 3.3.0");
            // The same cert.pem path goes to the server and, through SSL_CERT_FILE, to the
            // service. The server is started before the service.
            Server = new StandInProcess("FirmwareServer", "18711", Path.Combine(Folder, "cert.pem"), Path.Combine(Folder, "versions.json"), Path.Combine(Folder, "image.tgz"));
            Service = new ConfigServiceProcess("SSL_CERT_FILE=" + Path.Combine(Folder, "cert.pem"), VersionsUri);
        }

        /// <summary>
        /// Counts log lines showing the device's update script run on the downloaded image under
        /// the device root. Tests compare this count before and after their call, because the
        /// fixture's log is shared by every test in the class.
        /// </summary>
        public int UpdateCommands => Regex.Matches(Service.Log, $"path = {Service.DeviceRoot}/sbin/update-firmware, argsQuoted = {Service.DeviceRoot}/tmp/firmware-update.tgz").Count;

        public void Dispose()
        {
            Service.Dispose();
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The stand-in device's update command fails with exit code 1, which the module reports.
    /// </summary>
    public class FirmwareTests : IClassFixture<FirmwareServerFixture>
    {
        private readonly FirmwareServerFixture _fixture;

        public FirmwareTests(FirmwareServerFixture fixture) => _fixture = fixture;

        [Fact]
        public void AvailableUpdateIsAnsweredFromTheServersVersions()
        {
            var result = _fixture.Service.Module("Test-MibeZaFirmwareUpdateAvailable -WarningVariable w -WarningAction SilentlyContinue", "$w");

            Assert.Equal("", result.Err);
            // The warning variable is printed after the result, so True and the warning text
            // arrive as two lines.
            Assert.Equal("True\nFound an available firmware update: 3.3.0\n", result.Out);
            Assert.Contains("GET /versions.json?swVersion=3.2.1&", _fixture.Server.Log);
        }

        [Fact]
        public void LatestUpdateIsDownloadedAndHandedToTheDevicesUpdateCommand()
        {
            var before = _fixture.UpdateCommands;
            var result = _fixture.Service.Module("Update-MibeZaFirmwareLatest -Force -WarningAction SilentlyContinue");

            Assert.Equal("", result.Err);
            // The failing update command comes back as this result value rather than as an error
            // record, so Err stays empty.
            Assert.Equal("ERROR_FirmwareUpdate\n", result.Out);
            Assert.Contains("GET /firmware-3.3.0.tgz\n", _fixture.Server.Log);
            Assert.Equal(before + 1, _fixture.UpdateCommands);
        }

        [Fact]
        public void UploadedImageIsHandedToTheDevicesUpdateCommand()
        {
            var before = _fixture.UpdateCommands;
            // -ErrorAction Stop makes the failed upload a terminating error, and the catch block
            // writes its message to the output.
            var result = _fixture.Service.Module($"try {{ Update-MibeZaFirmware -Path {_fixture.Folder}/image.tgz -ErrorAction Stop }} catch {{ $_.Exception.Message }}");

            Assert.Equal("", result.Err);
            Assert.Equal("The firmware update failed.\n", result.Out);
            Assert.Equal(before + 1, _fixture.UpdateCommands);
        }
    }
}
