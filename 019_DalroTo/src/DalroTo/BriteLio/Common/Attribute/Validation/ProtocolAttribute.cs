namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class ProtocolAttribute : ExtRegularExpressionAttribute
    {
        public ProtocolAttribute() : base("^https?://")
        {
        }
    }
}
