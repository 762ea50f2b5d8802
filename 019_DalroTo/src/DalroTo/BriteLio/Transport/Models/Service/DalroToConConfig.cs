/*
 * Connection-service settings. Port, address, client ID and auth key are each checked by the
 * RequiredWhenConSvcActive rule, next to the IsActive flag, while the interval, the pre-fork count
 * and the status have no validation attributes.
 */
namespace DalroTo.BriteLio.Transport.Models.Service
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using Common.Attribute.Validation;
	using ValidationRules;

	internal class DalroToConConfig : ModelBase
	{
		public bool IsActive { get; set; }

		/// <summary>
		/// Defaults to 4001 and must also pass the connection-service port check.
		/// </summary>
		[ConnectionServicePort]
		[ValidateByRule(typeof(RequiredWhenConSvcActive))]
		public ushort? Port { get; set; } = 4001;

		/// <summary>
		/// Accepts a DNS name or an IPv4 or IPv6 literal; the host check itself lets blank through
		/// and leaves presence to the rule.
		/// </summary>
		[ValidateByRule(typeof(RequiredWhenConSvcActive))]
		[HostName(Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 }, AllowNullOrWhitespace = true)]
		public string Address { get; set; }

		[ValidateByRule(typeof(RequiredWhenConSvcActive))]
		public uint? ClientId { get; set; }

		[ValidateByRule(typeof(RequiredWhenConSvcActive))]
		public uint? AuthKey { get; set; }

		public uint? ConnectInterval { get; set; }

		/// <summary>
		/// Defaults to 2.
		/// </summary>
		public int CsPreFork { get; set; } = 2;

		public CsConnectionStatus ConnectionStatus { get; set; }
	}
}
