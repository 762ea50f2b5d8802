/*
 * Checks that a backup exported to a JSON file under the device root brings back a setting changed
 * after the export. Importing runs as a task on the service, so the script waits up to a minute
 * for its result before reading the time server back.
 */
using System.IO;
using Xunit;

namespace ConfigService.Tests
{
    public class BackupTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public BackupTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void ImportRestoresWhatExportSaved()
        {
            var backup = Path.Combine(_service.DeviceRoot, "backup.json");
            var result = _service.Module(
                "Set-MibeZaTimeServer saved.example", $"Export-MibeZaBackup -Path {backup}",
                "Set-MibeZaTimeServer changed.example",
                $"$r = Import-MibeZaBackup -Path {backup}",
                "$t = Get-MibeZaTaskResult -TaskId $r.TaskId -TimeOut 00:01:00",
                "\"task=$($t.HasCompleted) $($t.HasFailed) $($t.Errors)\"",
                "\"server=$((Get-MibeZaTimeServer).TimeServer)\"");

            Assert.Equal("", result.Err);
            // The errors field is empty when the task reports none, so a clean import prints
            // "task=True False " with a trailing space before the newline.
            Assert.Contains("task=True False \n", result.Out);
            Assert.Contains("server=saved.example\n", result.Out);
        }
    }
}
