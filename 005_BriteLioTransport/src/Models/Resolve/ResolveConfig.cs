/*
 * Resolver settings: an on switch, a nested pair of IPv4 servers validated in depth, and an
 * optional suffix that must be a DNS name.
 */
using System;
using BriteLio.Common.Attribute.Validation;

namespace BriteLio.Transport.Models.Resolve
{
	public class ResolveConfig : ModelBase
	{
		public bool            Active      { get; set; }
		[ValidateObject]
		public ConfigIpResolve IpV4Resolve { get; set; } = new();

        [HostName(AllowNullOrWhitespace = true, Types = new[] { UriHostNameType.Dns })]
        public string Suffix      { get; set; }
	}
}
