/*
 * Holds the V3 authorization entries in a list that starts null and is marked for nested
 * validation.
 */
namespace DalroTo.BriteLio.Transport.Models.SNMP
{
	using System.Collections.Generic;
	using Common.Attribute.Validation;

	public class SnmpV3Config : ModelBase
	{
		[ValidateObject]
		public List<AuthorizationConfig> Configurations { get; set; }
	}
}
