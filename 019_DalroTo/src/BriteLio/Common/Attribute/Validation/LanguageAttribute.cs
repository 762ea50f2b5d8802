/*
 * Regex check for a two-letter language code, written with per-letter case classes; blank input
 * fails, and no custom error key is set.
 */
namespace BriteLio.Common.Attribute.Validation
{
	class LanguageAttribute : ExtRegularExpressionAttribute
	{
		public LanguageAttribute() : base("^([dD][eE])|([eE][nN])$")
		{
		}
	}
}
