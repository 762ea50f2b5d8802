/*
 * Immutable import result, created only through its factories: Success sets IsSuccess, Duplicate
 * sets both IsSuccess and IsDuplicate, and Failed sets neither; each one keeps the affected ids.
 */
namespace DalroTo.BriteLio.Common.Certificates
{
    internal class CertImport : ICertificateImport
    {
        public static ICertificateImport Duplicate(params string[] ids)
        {
            return new CertImport(true, true, ids);
        }

        public static ICertificateImport Failed(params string[] ids)
        {
            return new CertImport(false, false, ids);
        }

        public static ICertificateImport Success(params string[] ids)
        {
            return new CertImport(true, false, ids);
        }

        private CertImport(bool success, bool duplicate = false, params string[] ids)
        {
            IsSuccess = success;
            IsDuplicate = duplicate;
            Ids = ids;
        }

        public bool IsDuplicate { get; }
        public bool IsSuccess { get; }
        public string[] Ids { get; }
    }

}
