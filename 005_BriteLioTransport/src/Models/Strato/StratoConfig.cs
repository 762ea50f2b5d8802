/*
 * Server defaults to "tcmgr" and is limited to 255 characters, with http and https as allowed
 * schemes. Interval defaults to 60, and its range check of at least 1 is tied by name to IsActive.
 */
using BriteLio.Common.Attribute.Validation;
using BriteLio.Transport.ValidationRules.Strato;
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Transport.Models.Strato
{
	public class StratoConfig : ModelBase
	{
		[StratoServerAtribute(AllowEmpty = false, Schemes = new[] { "http", "https" })]
		[StringLength(255)]
		public string Server                          { get; set; } = "tcmgr";

		[ValidateRangeIfActive(
			nameof(IsActive),
			min:                                        1,
			max:                                        ulong.MaxValue,
			"STRATO_ERROR_INTERVALL")]
		public uint Interval                          { get; set; } = 60;
		public bool IsActive                          { get; set; }
	}
}
