/*
 * Declares conversion of raw, optionally password-protected certificate bytes into certificates,
 * plus a description call that takes a file path.
 */
namespace BriteLio.Common.Certificates
{
    public interface ICertificateConverter
    {
        ICertificate[] TryConvert(byte[] input, string inputPassword = "", bool exportWithKey = true, CertificateFormat exportFormat = CertificateFormat.Unknown);
        ICertificate[] OpenSslDescribe(OpenSslCertConverter.OpenSSLForm inform, string infile, string inpassword);
    }
}
