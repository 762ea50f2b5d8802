using System;
using System.Net;
using System.Net.Security;

using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Logs;
using DalroTo.Common.Tasks;
using DalroTo.PersonalPrinting.Protocol.Generic;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;
using DalroTo.PersonalPrinting.Protocol.Models.Responses;

namespace DalroTo.PersonalPrinting.Protocol.Bindings
{
    public class PPBinding : IBinding
    {
        private readonly ConvenientLogger _log;

        private readonly IRequestBinding _requestBinding;

        private readonly IResponseBinding _responseBinding;

        /// <summary>
        /// main constructor for fully functional real-world usage
        /// </summary>
        /// <param name="url"></param>
        /// <param name="keepalive"></param>
        /// <param name="timeout"></param>
        public PPBinding(Uri url, bool keepalive, int timeout, RemoteCertificateValidationCallback serverCertificateValidationCallback, ILog logsvc) : this(
            new PPRequestBindingComplete(url, keepalive, timeout, serverCertificateValidationCallback, logsvc),
            new PPResponseBinding(logsvc),
            logsvc)
        {
        }

        public PPBinding(Uri url) : this(url, true, 30000, QuietLog.Instance)
        {
        }

        /// <param name="url"></param>
        /// <param name="keepalive"></param>
        /// <param name="timeout"></param>
        /// <param name="log"></param>
        public PPBinding(Uri url, bool keepalive, int timeout, ILog log) : this(
            new PPRequestBinding(url, keepalive, timeout, log),
            new PPResponseBinding(log), log)
        {
        }

        /// <summary>
        /// All public constructors end here; both bindings are required because every Bind call
        /// delegates to them.
        /// </summary>
        protected PPBinding(IRequestBinding requestBinding, IResponseBinding responseBinding, ILog log)
        {
            if (requestBinding == null)
                throw new ArgumentNullException("requestBinding");
            if (responseBinding == null)
                throw new ArgumentNullException("responseBinding");

            _log = ConvenientLogger.CreateFor<PPBinding>(log, this);

            _requestBinding = requestBinding;
            _responseBinding = responseBinding;
        }

        /// <summary>
        /// request bound as this
        /// </summary>
        /// <typeparam name="TRequest"></typeparam>
        /// <param name="requestModel"></param>
        /// <param name="webRequest"></param>
        /// <returns>true if this binder knows how to bind it</returns>
        public bool Bind<TRequest>(TRequest requestModel, ref WebRequest webRequest)
        {
            using (var section = _log.Section("Bind(request)"))
            {
                // must not already exist
                if (webRequest != null)
                    throw new InvalidOperationException("Cannot handle pre-created webrequests");

                // must not be empty
                if (requestModel == null)
                    throw new ArgumentNullException("requestModel");

                section.Write("requestModel", requestModel);

                // must be clientrequest
                ClientRequest req = requestModel as ClientRequest;
                // Returning false, rather than throwing, lets callers try another binder for
                // non-ClientRequest models; webRequest stays null in that case.
                if (req == null)
                    return false;

                webRequest = _requestBinding.GetRequest(req);

                return true;
            }
        }

        /// <summary>
        /// response bound as this
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="responseModel"></param>
        /// <param name="response"></param>
        /// <returns>true if this binder knows how to bind it</returns>
        public bool Bind<TResponse>(ref TResponse responseModel, WebResponse response)
        {
            using (var section = _log.Section("Bind(ref responseModel, response)"))
            {
                // must not be empty
                if (responseModel == null)
                    throw new ArgumentNullException("responseModel");

                section.Write("responseModel", responseModel);

                // must be serverresponse
                ServerResponse res = responseModel as ServerResponse;
                // Non-ServerResponse models are left untouched and reported as not handled.
                if (res == null)
                    return false;

                _responseBinding.SetResponse(res, response);

                return true;
            }
        }

        /// <summary>
        /// response bound as exception
        /// </summary>
        /// <typeparam name="TResponse"></typeparam>
        /// <param name="responseModel"></param>
        /// <param name="exception"></param>
        /// <returns>true if this binder knows how to bind it</returns>
        public bool Bind<TResponse>(ref TResponse responseModel, Exception exception)
        {
            using (var section = _log.Section("Bind(ref responseModel, response)"))
            {
                // must not be empty
                if (responseModel == null)
                    throw new ArgumentNullException("responseModel");

                section.Write("responseModel", responseModel);

                // must be serverresponse
                ServerResponse res = responseModel as ServerResponse;
                if (res == null)
                    return false;

                // The exception may be the synthetic "No response" error created by HttpAsyncCall
                // when no WebResponse arrived.
                _responseBinding.SetError(res, exception);

                return true;
            }
        }

        public IAsyncResult<TResponse> Call<TRequest, TResponse>(TRequest requestModel, Func<TResponse> responseFactory)
        {
            // The request is sent immediately; the returned object is the HttpAsyncCall itself,
            // usable with EndCall or GetResult.
            return new HttpAsyncCall<TResponse>(requestModel, responseFactory, this, _log)
                .BeginCall();
        }

        public IAsyncResult<TResponse> BeginCall<TResponse>(object request, TResponse response)
        {
            // The same response instance is captured, so it is the object filled in by the call.
            return Call(request, () => response);
        }

        public IAsyncResult<TResponse> BeginCall<TResponse>(object request) where TResponse : new()
        {
            return Call(request, () => new TResponse());
        }
    }
}
