/*
 * Wraps a sequence of PPVersion entries that starts as an empty list, so a new response has no
 * versions rather than null.
 */
namespace DalroTo.BriteLio.Transport.Models.PersonalPrinting
{
	using System.Collections.Generic;

	public class PPVersionResponse : ModelBase
	{
		public IEnumerable<PPVersion> Versions = new List<PPVersion>();
	}
}
