using System;
using System.Net;
using System.Net.Security;

using DalroTo.Common.Logging;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;

namespace DalroTo.PersonalPrinting.Protocol.Bindings
{
    /// <summary>
    /// this request binding is intended to be used to override desired
    /// behaviors with respect to assumptions made by the protocol automation
    /// </summary>
    public class PPRequestBindingComplete : PPRequestBinding
    {
        RemoteCertificateValidationCallback serverCertValidationCallback;

        public PPRequestBindingComplete(Uri url, bool keepAlive, int timeout, RemoteCertificateValidationCallback serverCertValidationCallback, ILog log) : base(url, keepAlive, timeout, log)
        {
            this.serverCertValidationCallback = serverCertValidationCallback;
        }

        /// <summary>
        /// Adds an optional per-request server certificate validation callback on top of the base
        /// request creation.
        /// </summary>
        public override HttpWebRequest CreateHttpWebRequest(ClientRequest Request)
        {
            var req = base.CreateHttpWebRequest(Request);
            // A null callback leaves the request's certificate validation unchanged.
            if (serverCertValidationCallback != null)
                req.ServerCertificateValidationCallback = serverCertValidationCallback;
            return req;
        }
    }
}
