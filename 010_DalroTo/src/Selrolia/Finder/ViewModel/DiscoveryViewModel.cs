/*
 * Holds the discovery settings a view binds to: timeout, range use, a clear flag and an IP range
 * given as head and tail strings, all stored in a DiscoveryModel. When RangeHead or RangeTail
 * reports a change, the handler first raises the tail to the head if the head is higher, then
 * reports that Range changed.
 */
using System.Globalization;
using System.Net;
using System.Threading;
using DalroTo.Selrolia.Finder.Extensions;
using DalroTo.Selrolia.Finder.Model;
using DalroTo.Selrolia.Finder.Properties;
using DalroTo.Selrolia.Finder.ViewModel.Interfaces;

namespace DalroTo.Selrolia.Finder.ViewModel
{
	[UsedImplicitly]
	public class DiscoveryViewModel : ViewModelBase, IDiscoveryViewModel
	{
		readonly DiscoveryModel model = new DiscoveryModel();

		public DiscoveryViewModel()
		{
			WireupEvents();
		}

		void WireupEvents()
		{
			PropertyChanged += (sender, args) =>
				{
					switch (args.PropertyName)
					{
						case nameof(RangeHead):
						case nameof(RangeTail):
							EnsureHeadIsLowerThanTail();
							OnPropertyChanged(nameof(Range));
							break;
					}
				};
		}		

		CancellationTokenSource CancellationTokenSource { get; set; }

		public string Timeout
		{
			get { return model.TimeOut.ToString(CultureInfo.InvariantCulture); }
			set
			{
				// The timeout text goes through TryParseOrDefault with 5 as its default argument.
				this.SetValueOnModel(model, m => m.TimeOut = value.TryParseOrDefault(5));
			}
		}

		public bool UseRange
		{
			get { return model.UseRange; }
			set
			{
				this.SetValueOnModel(model, m => m.UseRange = value);
			}
		}

		public bool Clear
		{
			get { return model.Clear; }
			set
			{
				this.SetValueOnModel(model, m => m.Clear = value);
			}
		}

		public string RangeHead
		{
			get { return model.RangeHead; }
			set
			{
				this.SetValueOnModel(model, m => m.RangeHead = value);
			}
		}

		public string RangeTail
		{
			get { return model.RangeTail; }
			set
			{
				this.SetValueOnModel(model, m => m.RangeTail = value);
			}
		}

		void EnsureHeadIsLowerThanTail()
		{
			IPAddress head, tail;
			// If either end fails to parse, the range stays as typed.
			if (!IPAddress.TryParse(RangeHead, out head) || !IPAddress.TryParse(RangeTail, out tail))
			{
				return;
			}
			if (head.GetQuantifiedNumber() > tail.GetQuantifiedNumber())
			{
				// This setter can start the same handler again, but head then no longer exceeds
				// tail, so it stops.
				RangeTail = RangeHead;
			}
		}

		public ulong Range
		{
			get
			{
				try
				{
					var hs = IPAddress.Parse(RangeHead);
					var he = IPAddress.Parse(RangeTail);
					// The range is inclusive: equal head and tail give 1. A null or unreadable end
					// makes Parse throw, and the catch turns that into 0.
					return (ulong)he.GetQuantifiedNumber() - (ulong)hs.GetQuantifiedNumber() + 1;
				}
				catch (System.Exception)
				{
					return 0;
				}
			}
		}
	}
}
