using System.Collections.Generic;

namespace BriteLio.Common.Certificates
{
    /// <summary>
    /// Tells when two certificates are the same one; the stores use it with Distinct, Except and Remove.
    /// </summary>
    public interface ICertificateComparer : IEqualityComparer<ICertificate>
    {
    }
}
