/*
 * Runs the built hub under Mono against a PrintServer.exe process on port 18080 and checks what
 * each command line does to held jobs and presence events. One-shot runs go through
 * HubProcess.Run, which waits for exit and returns the exit code and both streams. Long-running
 * hubs use RunningProcess: lines are written to their stdin and their output is polled with
 * WaitFor. Server-side effects are checked by waiting for the lines the print server logs, such as
 * "PrintJob USER FILE: printed ...". Each using block kills its processes on exit, which frees the
 * port for the next test.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace HubService.Tests
{
    /// <summary>
    /// Each job through the plugins as a plugins config joins them, run as the README starts it,
    /// against the print-server stand-in. One class, so the tests that use port 18080 run one at a time.
    /// </summary>
    public class HubJobsTests
    {
        /// <summary>
        /// Both kinds of run start in the test build folder, so relative paths such as "Config" and
        /// "Config/JustPrint" resolve against the build output.
        /// </summary>
        static readonly string Dir = RunningProcess.Dir;
        /// <summary>
        /// A bare file name; RunningProcess joins it with Dir.
        /// </summary>
        const string Hub = "DalroTo.PersonalPrinting.HubService.exe";

        [Fact]
        public void JustPrintPrintsTheUsersHeldJobsAndExits0()
        {
            using (var server = RunningProcess.PrintServer("alice=report.pdf,memo.txt"))
            {
                // Two -c folders are passed, Config and then Config/JustPrint, followed by the -s
                // and -i values.
                var run = HubProcess.Run(Dir, "-c", "Config", "-c", "Config/JustPrint", "-s", "desk", "-i", "alice");
                // If the exit code is not 0, the hub's stderr becomes the failure message.
                Assert.True(0 == run.ExitCode, run.Err);
                // WaitFor polls the server's lines for up to 30 s. Each job is reported on printer
                // 1 with 1 copy and deleted afterwards.
                Assert.True(server.WaitFor("PrintJob alice report.pdf: printed on printer 1, 1 copies, deleted"));
                Assert.True(server.WaitFor("PrintJob alice memo.txt: printed on printer 1, 1 copies, deleted"));

                // The server holds no jobs for carol, and no -s is given; the run must still exit
                // 0.
                var none = HubProcess.Run(Dir, "-c", "Config", "-c", "Config/JustPrint", "-i", "carol");
                Assert.True(0 == none.ExitCode, none.Err);
                // The server logs carol's job list as empty.
                Assert.True(server.WaitFor("GetJobList carol printer 1: "));
                // The check runs only after the job-list line has appeared.
                Assert.DoesNotContain(server.Out, l => l.StartsWith("PrintJob carol"));
            }
        }

        [Fact]
        public void ListOnlyListsTheHeldJobsAndPrintsNone()
        {
            using (var server = RunningProcess.PrintServer("alice=report.pdf,memo.txt"))
            {
                // With -l the hub lists the jobs instead of printing them.
                var run = HubProcess.Run(Dir, "-c", "Config", "-c", "Config/JustPrint", "-l", "-i", "alice");
                Assert.True(0 == run.ExitCode, run.Err);
                // The exact stdout: jobs are numbered from 1 in the order the server returned
                // them, and each line ends in a bare \n.
                Assert.Equal("Job 1: report.pdf\nJob 2: memo.txt\n", run.Out);
                Assert.True(server.WaitFor("GetJobList alice"));
                // Listing must not send any PrintJob, for any user.
                Assert.DoesNotContain(server.Out, l => l.StartsWith("PrintJob"));
            }
        }

        [Fact]
        public void FollowMePrintsTheJobsOfEachUserWhoArrivesAtASeat()
        {
            using (var server = RunningProcess.PrintServer("alice=report.pdf,memo.txt", "bob=slides.pdf"))
            using (var hub = new RunningProcess(Hub, "-I", "-", "-d"))
            {
                hub.WriteLine("alice@frontdesk");
                Assert.True(server.WaitFor("PrintJob alice report.pdf: printed"));
                Assert.True(server.WaitFor("PrintJob alice memo.txt: printed"));
                // An arrival while the seat's last run is still going is dropped: wait for its end (-d logs it).
                Assert.True(hub.WaitFor("FollowMeObserver.Execute._taskrunner.Exit"));
                // This is the same seat as before, so it only works once the earlier run has
                // ended.
                hub.WriteLine("bob@frontdesk");
                Assert.True(server.WaitFor("PrintJob bob slides.pdf: printed"));
            }
        }

        [Fact]
        public void PresenceToTextWritesOneLinePerEvent()
        {
            // Presence lines come in on stdin, and -O - writes each event to stdout as JSON.
            using (var hub = new RunningProcess(Hub, "-I", "-", "-O", "-"))
            {
                hub.WriteLine("ann@desk-1");
                hub.WriteLine("ben@desk-1");
                // Output arrives asynchronously, so wait for ben's line before comparing all the
                // lines.
                Assert.True(hub.WaitFor("\"user\":\"ben\""));
                // When ben arrives at desk-1, ann's departure from that seat is emitted before
                // ben's arrival. The regex strips the varying "time" field from each line before
                // the lines are compared.
                Assert.Equal(new[]
                {
                    "{\"present\":true,\"user\":\"ann\",\"reader\":\"desk-1\"}",
                    "{\"present\":false,\"user\":\"ann\",\"reader\":\"desk-1\"}",
                    "{\"present\":true,\"user\":\"ben\",\"reader\":\"desk-1\"}",
                }, hub.Out.Select(l => Regex.Replace(l, "\"time\":[0-9]+,", "")));
            }
        }

        [Fact]
        public void ACardOnTheReaderStandInPrintsItsUsersJobsAndTakingItOffEndsThePresence()
        {
            // Here the card IDs serve as the user names on the server.
            using (var server = RunningProcess.PrintServer("04A1B2C3=card.pdf", "04D5E6F7=other.pdf"))
            using (var hub = new RunningProcess(Hub, "-c", "Config", "-c", "CardReaderConfig", "-O", "-"))
            {
                hub.WriteLine("on 04A1B2C3");
                Assert.True(server.WaitFor("PrintJob 04A1B2C3 card.pdf: printed"));
                hub.WriteLine("off");
                // The reader name carries a " 00 00" suffix. Matching the prefix and suffix skips
                // the time field in between.
                Assert.True(hub.WaitFor(l => l.StartsWith("{\"present\":false") && l.EndsWith("\"user\":\"04A1B2C3\",\"reader\":\"Stand-in Reader 00 00\"}")));
                // A second card, put on after the first is taken off, prints its own user's jobs.
                hub.WriteLine("on 04D5E6F7");
                Assert.True(server.WaitFor("PrintJob 04D5E6F7 other.pdf: printed"));
            }
        }

        [Fact]
        public void WithoutReaderStandInOrPcscServiceTheCardPluginKeepsRetrying()
        {
            // With no arguments the hub uses the configuration in Dir, which loads the card
            // plugin.
            using (var hub = new RunningProcess(Hub))
            {
                // A count of 2 requires at least two logged retries, on stdout or stderr, each
                // failing with SCARD_E_NO_SERVICE.
                Assert.True(hub.WaitFor(l => l.Contains("NOK.Sleeping") && l.Contains("SCARD_E_NO_SERVICE"), 2));
                // Repeated failures must leave the process running.
                Assert.False(hub.HasExited);
            }
        }
    }
}
