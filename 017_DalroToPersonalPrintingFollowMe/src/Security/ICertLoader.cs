using System.Security.Cryptography.X509Certificates;

namespace DalroTo.PersonalPrinting.FollowMe.Security
{
    /// <summary>
    /// Interface to access stored certificates
    /// </summary>
	public interface ICertLoader
	{
        /// <summary>
        /// Get a specific certificate from the trusted roots store
        /// </summary>
        /// <param name="thumbprint">Thumbprint to match</param>
        /// <returns></returns>
		X509Certificate2 GetTrustedCert(string thumbprint);

        /// <summary>
        /// Get all certificates from the trusted roots store
        /// </summary>
        /// <returns></returns>
		X509Certificate2[] GetTrustedCerts();
	}
}
