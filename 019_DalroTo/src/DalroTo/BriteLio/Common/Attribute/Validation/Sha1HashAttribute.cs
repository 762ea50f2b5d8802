namespace DalroTo.BriteLio.Common.Attribute.Validation
{
    internal class Sha1HashAttribute : ExtRegularExpressionAttribute
    {
        /// <summary>
        /// creates new <see cref="Sha1HashAttribute"/> that validates a 40 character hash.
        /// </summary>
        public Sha1HashAttribute() : base(@"^[0-9a-zA-Z]{40}$")
        {
            ErrorMessage = "ERROR_SHA1_HASH_INVALID";
        }
    }
}
