/*
 * Holds the discovery settings a view binds to (a timeout, a clear flag and an optional address
 * range) backed by a private DiscoveryModel, and reports the range's size. Two creator classes
 * build endpoint lists: one from each active local interface address on the McRcvPort setting, one
 * listing multicast, broadcast and, when UseRange is on, every unicast address in the range. The
 * view model keeps the range ordered by pulling the tail up to the head whenever either end
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using DalroTo.LorriVel.Discovery.Extensions;
using DalroTo.LorriVel.Model;
using DalroTo.LorriVel.Model.Interfaces;
using DalroTo.LorriVel.Properties;
using DalroTo.LorriVel.ViewModel.Interfaces;

namespace DalroTo.LorriVel.ViewModel
{
    [UsedImplicitly]
    public class DiscoveryViewModel : ViewModelBase, IDiscoveryViewModel, IRangeModel
    {
        private readonly DiscoveryModel model = new DiscoveryModel();

        public DiscoveryViewModel()
        {
            WireupEvents();
        }

        private void WireupEvents()
        {
            // Order is repaired before Range is announced, so listeners see the size of the
            // corrected range.
            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "RangeHead" || args.PropertyName == "RangeTail")
                {
                    EnsureHeadIsLowerThanTail();
                    OnPropertyChanged("Range");
                }
            };
        }

        private CancellationTokenSource CancellationTokenSource { get; set; }

        public string Timeout
        {
            get { return model.TimeOut.ToString(CultureInfo.InvariantCulture); }
            set
            {
                SetValueOnModel(model, m =>
                {
                    // Text that TryParseOrDefault cannot read is stored as 5, the fallback passed
                    // in.
                    int num = value.TryParseOrDefault(5);
                    m.TimeOut = num;

                }, "Timeout");
            }
        }

        public bool UseRange
        {
            get { return model.UseRange; }
            set { SetValueOnModel(model, m => m.UseRange = value, "UseRange"); }
        }

        public bool Clear
        {
            get { return model.Clear; }
            set { SetValueOnModel(model, m => m.Clear = value, "Clear"); }
        }

        public string RangeHead
        {
            get { return model.RangeHead; }
            set { SetValueOnModel(model, m => m.RangeHead = value, "RangeHead"); }
        }

        public string RangeTail
        {
            get { return model.RangeTail; }
            set { SetValueOnModel(model, m => m.RangeTail = value, "RangeTail"); }
        }

        private void EnsureHeadIsLowerThanTail()
        {
            IPAddress head, tail;
            // Does nothing until both ends parse as IP addresses, so half-typed input is left
            // alone.
            if (!IPAddress.TryParse(RangeHead, out head) || !IPAddress.TryParse(RangeTail, out tail)) return;
            var l1 = head.GetQuantifiedNumber();
            var l2 = tail.GetQuantifiedNumber();
            if (l1 <= l2) return;

            // A head above the tail moves the tail to the head, leaving a one-address range.
            RangeTail = RangeHead;
        }

        public ulong Range
        {
            get
            {
                try
                {
                    var head = IPAddress.Parse(RangeHead);
                    var tail = IPAddress.Parse(RangeTail);
                    // Inclusive count: quantified numbers 5 and 9 give 9 - 5 + 1 = 5; any parse
                    // failure, including a null end, yields 0.
                    return (ulong)tail.GetQuantifiedNumber() - (ulong)head.GetQuantifiedNumber() + 1ul;
                }
                catch (Exception)
                {
                    return 0ul;
                }
            }
        }
    }

    public class LocalEndPointEnumerationCreator : ILocalEndPointCollectionCreator
    {
        private readonly INetIfaceConfigurationProvider provider;

        public LocalEndPointEnumerationCreator(INetIfaceConfigurationProvider provider)
        {
            this.provider = provider;
        }

        public IEnumerable<IPEndPoint> Create()
        {
            // Lazy: the provider's configurations are read and each address parsed only when the
            // result is enumerated, so a bad address throws then.
            var local = provider.MergedConfigurations.Where(c => c.Active).Select((c) => c.Address)
                                .Select((address) => new IPEndPoint(IPAddress.Parse(address), Settings.Default.McRcvPort));
            foreach (var ep in local)
            {
                yield return ep;
            }
        }
    }

    public class RemoteEndPointEnumerationCreator : IRemoteEndPointCollectionCreator
    {
        public IEnumerable<IPEndPoint> Create(IRangeModel range, IPAddress reqMulticastAddr)
        {
            var multi = new IPEndPoint(reqMulticastAddr, Settings.Default.McReqPort);
            var broad = new IPEndPoint(IPAddress.Broadcast, Settings.Default.BcReqPort);
            // The multicast and broadcast request endpoints are always present, whatever happens
            // with the range.
            var eps = new List<IPEndPoint> { multi, broad };
            if (range.UseRange)
            {
                try
                {
                    var head = IPAddress.Parse(range.RangeHead).GetQuantifiedNumber();
                    var tail = IPAddress.Parse(range.RangeTail).GetQuantifiedNumber();
                    // Min and Max accept the ends in either order, e.g. head 3 and tail 1 give
                    // addresses 1 to 3, three endpoints after the first two.
                    var lower = Math.Min(head, tail);
                    var upper = Math.Max(head, tail);
                    for (var i = lower; i <= upper; i++)
                    {
                        var tUnicast = new IPEndPoint(i.FromQuantifiedNumber(), Settings.Default.McReqPort);
                        eps.Add(tUnicast);
                    }
                }
                catch (Exception ex)
                {
                    // A failure is only written to the console; the list is still returned with
                    // the endpoints gathered so far.
                    Console.WriteLine(ex.Message);
                }
            }
            return eps;
        }
    }
}
