/*
 * Accepts only the two-letter codes de or en, in any letter case.
 */
namespace BriteLio.Common.Attribute.Validation
{
    public class LanguageAttribute: ExtRegularExpressionAttribute
    {
        public LanguageAttribute()
            : base("^(([dD][eE])|([eE][nN]))$")
        {
        }
    }
}
