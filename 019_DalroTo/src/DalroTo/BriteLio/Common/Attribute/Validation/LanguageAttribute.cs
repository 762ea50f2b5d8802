/*
 * Accepts exactly "de" or "en", in any letter case.
 */
namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class LanguageAttribute : ExtRegularExpressionAttribute
    {
        public LanguageAttribute() : base("^(([dD][eE])|([eE][nN]))$")
        {
        }
    }
}
