/*
 * Resolve settings: an active flag, an optional suffix checked as a DNS host name, and an IPv4
 * resolve block that starts non-null and is marked for nested validation.
 */
namespace DalroTo.BriteLio.Transport.Models.Resolve
{
	using System;
	using Common.Attribute.Validation;

	internal class ResolveConfig : ModelBase
	{
		public bool Active { get; set; }

		[HostName(Types = new[] { UriHostNameType.Dns }, AllowNullOrWhitespace = true)]
		public string Suffix { get; set; }

		[ValidateObject]
		public ConfigIpResolve IpV4Resolve { get; set; } = new ConfigIpResolve();
	}
}
