/*
 * Serializes any value, null included, to an empty string.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;


namespace DalroTo.Common.Logging.Implementation.Serialization
{
	public class QuietStr : IStr
	{
		public static readonly IStr Instance = new QuietStr ();

		public string Serialize (object value)
		{
			return string.Empty;
		}
	}
}
