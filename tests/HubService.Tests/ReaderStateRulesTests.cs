/*
 * Wires the card-reader presence chain in process. CardReaderStandIn drives Service, which reports
 * to SCardStringObserver. The observer feeds StringUserPresenceMonitor, and SeenPresence records
 * the monitor's arrivals and departures as strings. The test checks a reader with no card and then
 * a card put on and the reader removed. A second test checks that ThreadPoolTaskRunner hands a
 * work item's exception to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CardReader;
using DalroTo.Common.Logging.Implementation.Logs;
using DalroTo.Common.Presence;
using DalroTo.Common.Presence.Monitors;
using DalroTo.Common.Presence.Parser;
using DalroTo.Common.SCard.WinSCard;
using DalroTo.Common.Tasks;
using DalroTo.PersonalPrinting.SmartCard.Presence;
using Xunit;

namespace HubService.Tests
{
    public class ReaderStateRulesTests
    {
        const string Reader = CardReaderStandIn.ReaderName;

        [Fact]
        public void AnAddedReaderHasNoUserUntilACardIsOnAndRemovingItEndsThePresence()
        {
            var device = new CardReaderStandIn();
            var monitor = new StringUserPresenceMonitor("scard", new PresenceParser(), QuietLog.Instance);
            var seen = new SeenPresence();
            monitor.Register(seen);
            // The observer is registered only after Init. The monitor has its recorder registered
            // before any reader events can reach it.
            var service = new Service(device, ThreadPoolTaskRunner.Default, QuietLog.Instance);
            var observer = new SCardStringObserver(monitor, QuietLog.Instance);
            try
            {
                service.Init();
                service.Register(observer);
                // Until polls for up to 30 s. An added reader shows up as a presence with no
                // identity until a card is put on.
                Assert.True(RunningProcess.Until(() => monitor.GetPresence().Any(p => p.Seat.Name == Reader)));
                Assert.Null(monitor.GetPresence().Single().Identity);

                // The card ID is given in lowercase but reported in uppercase.
                device.Follow(new StringReader("on 04a1b2c3"));
                Assert.True(RunningProcess.Until(() => seen.Has("+04A1B2C3@" + Reader)));

                // Removing the reader is reported straight away, so the Gone event is checked
                // without polling.
                observer.ReaderRemoved(Reader);
                Assert.True(seen.Has("-04A1B2C3@" + Reader));
            }
            finally
            {
                // Cleanup runs even when an assertion fails, so no reader thread or monitor
                // outlives the test.
                service.Dispose();
                monitor.Stop();
            }
        }

        [Fact]
        public void AFailingWorkItemEndsAndHandsItsErrorToTheCaller()
        {
            var run = ThreadPoolTaskRunner.Default.Run<int>(() => throw new InvalidOperationException("reader gone"));

            // The wait handle is set within 5 s even though the work item threw.
            Assert.True(run.AsyncWaitHandle.WaitOne(5000));
            // GetResult rethrows the failure wrapped in TargetInvocationException, with the
            // original exception as the inner one.
            var error = Assert.Throws<TargetInvocationException>(() => run.GetResult());
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }

        /// <summary>
        /// Records "+name@seat" on Arrived and "-name@seat" on Gone. Every access takes the lock
        /// because the test thread polls while events are added.
        /// </summary>
        class SeenPresence : IUserPresenceObserver
        {
            readonly List<string> _events = new List<string>();
            public bool IsAlive => true;
            public bool Has(string presence) { lock (_events) return _events.Contains(presence); }
            public void Arrived(IUserPresence presence) { lock (_events) _events.Add($"+{presence.Identity.Name}@{presence.Seat.Name}"); }
            public void Gone(IUserPresence presence) { lock (_events) _events.Add($"-{presence.Identity.Name}@{presence.Seat.Name}"); }
            public bool IsPresent(IUserPresence presence) => false;
            public void Stop() { }
        }
    }
}
