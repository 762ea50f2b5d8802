using System.Security.Cryptography.X509Certificates;

namespace BriteLio.Common.Certificates;

public interface ICertificateLoader
{
    ICertificateStore Store { get; }
    ICertificateConverter Converter { get; }
    ICertificateComparer Comparer { get; }

    ICertificateImport Import(byte[] bytes);
    ICertificateImport Import(string id, string password);

    /// <summary>
    /// Accepts any number of ids in one call.
    /// </summary>
    void Delete(params string[] ids);

    string[] ListUnconfirmed();
    string Deploy(string fingerprint, string path, bool withKey, CertificateFormat format = CertificateFormat.Pem);

    /// <summary>
    /// Deploy certificate to path and return a instance of <see cref="X509Certificate2"/>. <br/>
    /// Note: X509Certificate2 implements <see cref="System.IDisposable"/> so you should dispose it.
    /// </summary>
    X509Certificate2 DeployAndGetCertificate(string fingerprint, string path, bool withKey, CertificateFormat format);
}
