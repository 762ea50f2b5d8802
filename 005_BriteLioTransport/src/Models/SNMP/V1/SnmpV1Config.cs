/*
 * SNMP v1 settings: a write-access flag and a community of at most 32 characters that starts as
 * "public".
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.SNMP.V1
{
	public class SnmpV1Config : ModelBase
	{
		public bool WriteRight { get; set; }

		// ReSharper disable once PropertyCanBeMadeInitOnly.Global
		[StringLength(32,            ErrorMessage = "SNMP_COMMUNITY_LENGTH_ERROR")]
		public string Community    { get; set; } = "public";
    }
}
