namespace BriteLio.Common.Attribute.Validation
{
    public class ProtocolAttribute: ExtRegularExpressionAttribute
    {
        public ProtocolAttribute()
            : base("^https?://")
        {
        }
    }
}
