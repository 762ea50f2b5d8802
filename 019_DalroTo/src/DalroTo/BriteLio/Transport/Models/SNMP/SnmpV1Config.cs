/*
 * Holds the V1 community strings in a list that starts null and is marked for nested validation.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using System.Collections.Generic;
	using Common.Attribute.Validation;

	public class SnmpV1Config : ModelBase
	{
		[ValidateObject]
		public List<CommunityString> CommunityStrings { get; set; }
	}
}
