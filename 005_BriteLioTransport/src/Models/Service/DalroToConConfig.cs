/*
 * Connection settings with an on switch. Address, port, client id and key each carry the
 * RequiredWhenConSvcActive rule next to any format check. The port starts at 4001 and the pre-fork
 * count at 2.
 */
namespace BriteLio.Transport.Models.Service
{
	using System;
	using Common.Attribute.Validation;
	using ValidationRules.DalroTo;

	public class DalroToConConfig : ModelBase
	{
		public bool                      IsActive         { get; set; }

		[HostName(AllowNullOrWhitespace = true,
		          Types = new[] { UriHostNameType.Dns, UriHostNameType.IPv4, UriHostNameType.IPv6 })]
		[ValidateByRule( typeof( RequiredWhenConSvcActive ) )]
		public string                    Address          { get; set; }

		/// <summary>
		/// Nullable, so it can be left empty; the RequiredWhenConSvcActive rule is then the check
		/// that applies.
		/// </summary>
		[ConnectionServicePort]
		[ValidateByRule( typeof( RequiredWhenConSvcActive ) )]
		public ushort?                   Port             { get; set; } = 4001;

		[ValidateByRule( typeof( RequiredWhenConSvcActive ) )]
		public uint?                     ClientId         { get; set; }
		[ValidateByRule( typeof( RequiredWhenConSvcActive ) )]
		public uint?                     AuthKey          { get; set; }
		/// <summary>
		/// Carries no validation attribute, so any value or null passes.
		/// </summary>
		public uint?                     ConnectInterval  { get; set; }
		public int                       CsPreFork        { get; set; } = 2;
		public CsConnectionStatus        ConnectionStatus { get; set; }
	}
}
