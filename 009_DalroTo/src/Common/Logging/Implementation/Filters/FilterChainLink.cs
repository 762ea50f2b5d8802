/*
 * Links filters into a chain in which each filter receives the rest of the chain as its next
 * filter.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using DalroTo.Common.Logging.Implementation.Events;
using DalroTo.Common.Logging.Implementation.Logs;


namespace DalroTo.Common.Logging.Implementation.Filters
{
	public sealed class FilterChainLink : ILogFilter
	{
		readonly ILogFilter _thisFilter;
		readonly ILogFilter _nextFilter;

		public static ILogFilter Chain (params ILogFilter [] filters)
		{
			if (filters == null || !filters.Any ())
				return null;
			// Nulls are dropped and the list is reversed so the fold builds from the tail:
			// Chain(A, B, C) gives Link(A, Link(B, C)). A single filter comes back unwrapped, and
			// no filters give null.
			var all    = filters.Where (f => f != null).Reverse ().ToArray ();
			var values = all.Skip (1);
			var last   = all.FirstOrDefault ();
			return values.Aggregate (last, (top, filter) => new FilterChainLink (filter, top));
		}
		public FilterChainLink (ILogFilter thisFilter, ILogFilter nextFilter)
		{
			if (thisFilter == null)
				throw new ArgumentNullException ("thisFilter");

			_thisFilter = thisFilter;
			_nextFilter = nextFilter;
		}
		public void Write (ILog targetLog, ILogFilter nextfilter, ILogEvent logEvent)
		{
			// The link's own tail runs before the caller's next filter; Chain drops either one
			// when it is null.
			_thisFilter.Write (targetLog, Chain (_nextFilter, nextfilter), logEvent);
		}
	}
}
