namespace BriteLio.Common.Attribute.Validation
{
	class ProtocolAttribute : ExtRegularExpressionAttribute
	{
		/// <summary>
		/// Only checks the prefix; the rest of the value is not constrained.
		/// </summary>
		public ProtocolAttribute() : base("^https?://")
		{
		}
	}
}
