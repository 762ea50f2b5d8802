using System;

namespace BriteLio.Common.Certificates
{
    [Flags]
    public enum CertificateFormat
    {
        /// <summary>
        /// Any is zero, so HasFlag(Any) is always true; compare it by equality.
        /// </summary>
        Any = 0,
        Pem = 1 << 1,
        Der = 1 << 2,
        WithChain = 1 << 7,
    }
}
