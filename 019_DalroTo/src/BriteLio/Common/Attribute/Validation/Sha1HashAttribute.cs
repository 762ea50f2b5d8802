/*
 * Requires exactly 40 ASCII letters or digits, the length of a hex SHA-1 digest.
 */
using System.ComponentModel.DataAnnotations;

namespace BriteLio.Common.Attribute.Validation
{
	internal class Sha1HashAttribute : ExtRegularExpressionAttribute
	{
		public Sha1HashAttribute() : base("^[0-9a-zA-Z]{40}$")
		{
			ErrorMessage = "ERROR_SHA1_HASH_INVALID";
		}
	}
}
