/*
 * A named collection of certificates that can be added to, removed from and listed.
 */
namespace BriteLio.Common.Certificates
{
    public interface ICertificateStore
    {
        string Name { get; set; }
        void Add(params ICertificate[] certs);
        void Remove(params ICertificate[] certs);
        ICertificate[] List();
    }
}
