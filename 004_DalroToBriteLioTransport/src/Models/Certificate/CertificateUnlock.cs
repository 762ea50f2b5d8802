using DalroTo.BriteLio.Common.Attribute.Validation;

namespace DalroTo.BriteLio.Transport.Models.Certificate
{
    /// <summary>
    /// A certificate can be unlocked with this model/password
    /// </summary>
    public class CertificateUnlock
    {
        /// <summary>
        /// Password
        /// </summary>
        [ExtRequired(AllowEmptyStrings = false)]
        public string Password { get; set; }
    }
}
