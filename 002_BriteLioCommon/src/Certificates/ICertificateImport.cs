/*
 * Outcome of a certificate import: the resulting ids plus duplicate and success flags.
 */
namespace BriteLio.Common.Certificates
{
    public interface ICertificateImport
    {
        string[] Ids { get; }
        bool IsDuplicate { get; }
        bool IsSuccess { get; }
    }

}
