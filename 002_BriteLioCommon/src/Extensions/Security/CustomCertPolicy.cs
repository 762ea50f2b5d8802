using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace BriteLio.Common.Extensions.Security
{
    // ICertificatePolicy is .NET Framework only.
    public class CustomCertPolicy
#if NETFRAMEWORK
        : ICertificatePolicy
#endif
    {
        private readonly SortedDictionary<string /* uri */, System.Net.Security.RemoteCertificateValidationCallback> UriValidationCallbacks;

        public CustomCertPolicy()
        {
            UriValidationCallbacks = new SortedDictionary<string, System.Net.Security.RemoteCertificateValidationCallback>();
        }

        public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem)
        {
            var problemDescriptive = CertificateProblem.None;
            

            //Return codes: https://technet.microsoft.com/en-us/library/cc737482(v=ws.10).aspx
            SslPolicyErrors errors = GetErrors(certificateProblem, out problemDescriptive);
            

            bool valid = false;
            try
            {
                var callback =GetValidationCallback(srvPoint.Address);
                if (callback != null)
                {
                    valid = ValidateChain(certificate, ref errors, callback);
                }
            }
            catch(Exception)
            {
            }

            return valid;
        }

        private bool ValidateChain(X509Certificate certificate, ref SslPolicyErrors errors, RemoteCertificateValidationCallback callback)
        {
            var result = false;
            X509Chain x509ChainObject = new X509Chain()
            {
                ChainPolicy = { RevocationMode = X509RevocationMode.NoCheck }
            };
            try
            {
                if (!x509ChainObject.Build(new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate)))
                {
                    errors |= SslPolicyErrors.RemoteCertificateChainErrors;
                }
                result = callback(this, certificate, x509ChainObject, errors);
            }
            finally
            {
                x509ChainObject.Reset();
            }
            return result;
        }

        public void SetValidationCallback(Uri uri, System.Net.Security.RemoteCertificateValidationCallback callback)
        {
            UriValidationCallbacks[uri.ToString()] = callback;
        }

        public System.Net.Security.RemoteCertificateValidationCallback GetValidationCallback(Uri uri)
        {
            string sUri = uri.ToString();
            var allUris = new List<string>(UriValidationCallbacks.Keys);

            // look for exact match first
            int index = allUris.BinarySearch(sUri);
            if (index >= 0)
            {
                return UriValidationCallbacks[allUris[index]];
            }

            // look for parent URI then
            index = ~index;
            if (index < 0)
                return null;

            if (index - 1 >= 0 && sUri.StartsWith(allUris[index - 1]))
            {
                return UriValidationCallbacks[allUris[index - 1]];
            }

            if (index < allUris.Count && sUri.StartsWith(allUris[index]))
            {
                return UriValidationCallbacks[allUris[index]];
            }

            // Key (URI) not found
            return null;
        }

        private static SslPolicyErrors GetErrors(int certificateProblem, out CertificateProblem problemDescriptive)
        {
            problemDescriptive = (CertificateProblem)(certificateProblem & 0xFFFFFFFFL);

            switch (problemDescriptive)
            {
                case CertificateProblem.None:
                    return SslPolicyErrors.None;
                case CertificateProblem.CertROLE:
                case CertificateProblem.CertPURPOSE:
                case CertificateProblem.CertCN_NO_MATCH:
                case CertificateProblem.CertWRONG_USAGE:
                    /*
                    Windows Server 2008 unauthenticated server connection test :
                    The use of this certificate is not authorized by its creator (Error 0x800B0110 - CERT_E_WRONG_USAGE)
                    The name of certificate does not match the name of the server to which it connects(Error 0x800B010F - CERT_E_CN_NO_MATCH)
                    */
                    return SslPolicyErrors.RemoteCertificateNameMismatch;
                case CertificateProblem.CertISSUERCHAINING:
                case CertificateProblem.CertUNTRUSTEDROOT:
                case CertificateProblem.CertCHAINING:
                case CertificateProblem.CertUNTRUSTEDCA:
                    return SslPolicyErrors.RemoteCertificateChainErrors;
            }
            return SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateChainErrors;
        }

        private enum CertificateProblem : long
        {
            None = (long)0x00000000,
            CertEXPIRED = (long)0x800B0101,
            CertVALIDITYPERIODNESTING = (long)0x800B0102,
            CertROLE = (long)0x800B0103,
            CertPATHLENCONST = (long)0x800B0104,
            CertCRITICAL = (long)0x800B0105,
            CertPURPOSE = (long)0x800B0106,
            CertISSUERCHAINING = (long)0x800B0107,
            CertMALFORMED = (long)0x800B0108,
            CertUNTRUSTEDROOT = (long)0x800B0109,
            CertCHAINING = (long)0x800B010A,
            CertREVOKED = (long)0x800B010C,
            CertUNTRUSTEDTESTROOT = (long)0x800B010D,
            CertREVOCATION_FAILURE = (long)0x800B010E,
            CertCN_NO_MATCH = (long)0x800B010F,
            CertWRONG_USAGE = (long)0x800B0110,
            CertUNTRUSTEDCA = (long)0x800B0112,

        }
		

    }


}
