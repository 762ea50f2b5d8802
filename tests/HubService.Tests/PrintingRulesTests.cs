/*
 * Tests the protocol bindings and the FollowMe seat setup in process, with no server running. A
 * job-list body is parsed. Reply status and headers are judged into Success and ErrorText. A
 * job-list request URI is built, and a service config is picked for each seat. The Body and Reply
 * helpers feed one shared response binding.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DalroTo.Common.Logging.Implementation.Logs;
using DalroTo.Common.Presence;
using DalroTo.PersonalPrinting.FollowMe.Models;
using DalroTo.PersonalPrinting.FollowMe.Setup;
using DalroTo.PersonalPrinting.Protocol.Bindings;
using DalroTo.PersonalPrinting.Protocol.Models.Exceptions;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;
using Xunit;

namespace HubService.Tests
{
    public class PrintingRulesTests
    {
        /// <summary>
        /// This is static, so a single binding, logging to QuietLog, serves every test in the
        /// class.
        /// </summary>
        static readonly PPResponseBinding Binding = new PPResponseBinding(QuietLog.Instance);

        [Fact]
        public void JobListLinesAreParsedAndOthersSkipped()
        {
            var list = new JobListResponse { Success = true, Return = 0, Visible = true };
            // The body starts with a [Jobs] line, followed by one colon-separated job per line.
            // The second job's id, "abc", is not a number. The line "no job here" is skipped
            // instead of failing the parse.
            Binding.Process(list, Body("[Jobs]\r\nreport.pdf:1024:86400:172800:32:7:\"Quarterly report\":\"PCL6\"\r\nmemo:1:0:0:0:abc:\"Memo\":\"PS\"\r\nno job here\r\n"), Encoding.UTF8);

            Assert.Equal(new[] { "report.pdf", "memo" }, list.Jobs.Select(j => j.Filename));
            var job = list.Jobs[0];
            // Each field is checked in order. Size is 1024. The two times are 86400 and 172800
            // seconds after the Unix epoch, which gives 2 and 3 January 1970 UTC. The attributes
            // are 32 and the id is 7 as a long. The quoted names lose their quotes.
            Assert.Equal(new object[] { 1024L, new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), new DateTime(1970, 1, 3, 0, 0, 0, DateTimeKind.Utc), 32, 7L, "Quarterly report", "PCL6" },
                new object[] { job.FileSize, job.CreationDate, job.LastModifiedDate, job.FileAttributes, job.Id, job.DisplayName, job.DriverDisplayName });
            // A non-numeric id is kept as the text itself.
            Assert.Equal("abc", list.Jobs[1].Id);

            // A body without the [Jobs] line throws PrnProtocolException.
            Assert.Throws<PrnProtocolException>(() => Binding.Process(new JobListResponse { Success = true, Return = 0, Visible = true }, Body("report.pdf:1:0:0:0:1:\"r\":\"d\""), Encoding.UTF8));
            var failed = new JobListResponse { Success = true, Return = 3, Visible = true };
            // Return 3 makes Process return false, and no jobs are filled in even though the body
            // is valid.
            Assert.False(Binding.Process(failed, Body("[Jobs]\r\nreport.pdf:1:0:0:0:1:\"r\":\"d\""), Encoding.UTF8));
            Assert.Empty(failed.Jobs);
        }

        [Fact]
        public void AReplySucceedsOnlyWithHttp200ReturnZeroAndTheHeadersItsCommandNeeds()
        {
            // This is the one passing case: HTTP 200, Return 0 and the Visible header that the
            // job-list command needs.
            Assert.True(Reply(HttpStatusCode.OK, "X-FMP-Return", "0", "X-FMP-Visible", "1").Success);
            // A missing required header is named in ErrorText. So is a non-numeric Return value,
            // two lines down.
            Assert.Contains("X-FMP-Visible", Reply(HttpStatusCode.OK, "X-FMP-Return", "0").ErrorText);
            Assert.Contains("X-FMP-Return", Reply(HttpStatusCode.OK, "X-FMP-Visible", "1").ErrorText);
            Assert.Contains("X-FMP-Return", Reply(HttpStatusCode.OK, "X-FMP-Return", "zero", "X-FMP-Visible", "1").ErrorText);
            // A status other than 200 gives an ErrorText starting "HTTP Error 500", whatever the
            // headers say.
            Assert.StartsWith("HTTP Error 500", Reply(HttpStatusCode.InternalServerError, "X-FMP-Return", "0", "X-FMP-Visible", "1").ErrorText);

            // A non-zero Return fails the reply, and the ErrText header becomes ErrorText word for
            // word.
            var refused = Reply(HttpStatusCode.OK, "X-FMP-Return", "3", "X-FMP-ErrText", "The user or PIN is wrong.", "X-FMP-Visible", "1");
            Assert.False(refused.Success);
            Assert.Equal("The user or PIN is wrong.", refused.ErrorText);
            // An OSError header fails the reply even with Return 0.
            Assert.False(Reply(HttpStatusCode.OK, "X-FMP-Return", "0", "X-FMP-Visible", "1", "X-FMP-OSError", "NotExistsError").Success);
        }

        [Fact]
        public void JobListRequestAsksForThePrinterAndAtMostMaxJobs()
        {
            // The base URI's path, /any/path, is not kept: the request goes to /TPFM/ on the same
            // host and port.
            var binding = new PPRequestBinding(new Uri("http://127.0.0.1:18080/any/path"), false, 1000, QuietLog.Instance);

            var uri = binding.GetUri(new JobListRequest { PrinterId = "7", MaxJobs = 3 });
            Assert.StartsWith("http://127.0.0.1:18080/TPFM/?Cmd=GetJobList&", uri);
            Assert.Contains("&Printer=7", uri);
            Assert.Contains("&MaxEntries=3", uri);
            // Leaving MaxJobs unset omits the MaxEntries parameter entirely.
            Assert.DoesNotContain("MaxEntries", binding.GetUri(new JobListRequest { PrinterId = "7" }));
        }

        [Fact]
        public void ASeatIsConfiguredByItsNameWithoutTheReaderNumbersAndOtherSeatsTakeTheDefault()
        {
            // The seat named "?" is the fallback entry. Seats that match no name resolve through
            // it, which here gives the "other" config.
            var setup = new FollowMeSetup(new FollowMeConfig
            {
                SeatConfigs = new[]
                {
                    new SeatConfig { SeatName = "Stand-in Reader", ServiceConfigIds = new[] { "front" } },
                    new SeatConfig { SeatName = "?", ServiceConfigIds = new[] { "?" } },
                },
                ServiceConfigs = new[] { new ServiceConfig { ConfigId = "front" }, new ServiceConfig { ConfigId = "other" } },
            }, QuietLog.Instance);

            // Builds alice's presence at the given seat and requires exactly one configuration
            // with exactly one service config.
            string Service(string seat) => setup.GetConfigurations(new SimplePresence(new NamedIdentity("alice"), new NamedSeat(seat)))
                .Single().ServiceConfigs.Single().ConfigId;
            Assert.Equal("front", Service("Stand-in Reader 00 00"));
            Assert.Equal("other", Service("desk"));
        }

        static Stream Body(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// Headers come as name/value pairs. An odd count would index past the end of the array.
        /// </summary>
        static JobListResponse Reply(HttpStatusCode status, params string[] headers)
        {
            var response = new JobListResponse();
            // The enum name is used as the status text.
            Binding.SetStatus(response, status, status.ToString());
            for (var i = 0; i < headers.Length; i += 2)
                Binding.SetHeader(response, headers[i], headers[i + 1]);
            return response;
        }
    }
}
