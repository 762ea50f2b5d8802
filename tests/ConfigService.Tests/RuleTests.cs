/*
 * Exercises the configuration service run by the shared ConfigServiceProcess fixture, and
 * SimpleTaskManager in process. One test checks that a refused value comes back as a 400 keyed by
 * its field without reaching ntp.conf, and that a missing device file makes an export fail naming
 * that file. Another checks that a failed import task reports its error once and then reads as not
 * failed. The last checks that a thrown error survives a forced garbage collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using BriteLio.Common.Tasks;
using Xunit;

namespace ConfigService.Tests
{
    public class RuleTests : IClassFixture<ConfigServiceProcess>
    {
        private readonly ConfigServiceProcess _service;

        public RuleTests(ConfigServiceProcess service) => _service = service;

        [Fact]
        public void ARefusedValueIsA400WithItsKeyUnderTheFieldAndAFailureA500()
        {
            var refused = _service.Http.PostAsync("Time/SetTimeNtp", new StringContent("{\"Server\":\"a.example\",\"MinPoll\":2}", Encoding.UTF8, "application/json")).Result;
            var gateway = Path.Combine(_service.DeviceRoot, "etc/default/ezhubgwclient");
            // Moving the file away makes the export fail; it is put back before any assertion so a
            // failed assert can't leave the shared device tree without it for the other tests.
            File.Move(gateway, gateway + ".away");
            var failed = _service.Module("try { Export-MibeZaBackup -Path /dev/null -ErrorAction Stop } catch { \"failed: $($_.Exception.Message)\" }");
            File.Move(gateway + ".away", gateway);

            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Equal("{\"MinPoll\":[\"ERRPR_TIME_MINPOLL_INVALID\"]}", refused.Content.ReadAsStringAsync().Result);
            Assert.DoesNotContain("a.example", _service.Device("/etc/ntp.conf"));
            Assert.Contains($"failed: {_service.DeviceRoot}/etc/default/ezhubgwclient", failed.Out);
        }

        [Fact]
        public void AFailedTaskIsReportedOnceWithItsErrorTextsThenAsUnknown()
        {
            var backup = Path.Combine(_service.DeviceRoot, "newer.json");
            var result = _service.Module(
                $"Export-MibeZaBackup -Path {backup}",
                $"(Get-Content {backup} -Raw).Replace('\"Firmware\":\"3.2.1\"', '\"Firmware\":\"9.0.0\"') | Set-Content {backup}",
                $"$r = Import-MibeZaBackup -Path {backup}",
                "$t = Get-MibeZaTaskResult -TaskId $r.TaskId -TimeOut 00:01:00",
                "\"first=$($t.HasCompleted) $($t.HasFailed) $($t.Errors)\"",
                "$t = Get-MibeZaTaskResult -TaskId $r.TaskId",
                "\"again=$($t.HasCompleted) $($t.HasFailed)\"");

            Assert.Equal("", result.Err);
            Assert.Contains("first=True True The update could not be checked.\n", result.Out);
            Assert.Contains("again=True False\n", result.Out);
        }

        /// <summary>
        /// Set by Fail before it throws, so the test knows the task has started running before it
        /// forces a collection.
        /// </summary>
        private static readonly ManualResetEventSlim Ran = new ManualResetEventSlim();

        private static void Fail()
        {
            Ran.Set();
            throw new InvalidOperationException("ERROR_FAILED");
        }

        [Fact]
        public void AFailedTaskKeepsItsErrorThroughAGarbageCollection()
        {
            var tasks = new SimpleTaskManager();
            var id = tasks.Enqueue(() => Fail());
            Ran.Wait();
            // Ran is set just before the throw, so this pause gives the manager time to record the
            // failure.
            Thread.Sleep(200);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            var error = Assert.ThrowsAny<AggregateException>(() => tasks.WaitFor(id, TimeSpan.FromSeconds(5)).GetAwaiter().GetResult());
            Assert.Equal("ERROR_FAILED", error.InnerExceptions.Single().Message);
        }
    }
}
