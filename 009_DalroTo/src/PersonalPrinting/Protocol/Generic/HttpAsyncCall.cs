/*
 * Runs one HTTP exchange asynchronously and turns its outcome into a response model. BeginCall
 * asks the binding to build the WebRequest from the request model and starts BeginGetResponse. The
 * completion callback, EndCall and GetResult all lead into LoadResponse. Under SyncObj,
 * LoadResponse ends the request once, stores the WebResponse or the exception, and builds Response
 * through the static CreateResponse. The wait handle is set only after Response is stored, so
 * callers can block on it and then read the result.
 */
using System;
using System.Net;
using System.Threading;

using DalroTo.Common.Logging;
using DalroTo.Common.Tasks;

namespace DalroTo.PersonalPrinting.Protocol.Generic
{
    public class HttpAsyncCall<TResponse> : IAsyncResult<TResponse>, IDisposable
    {
        private IAsyncResult HttpAsyncResult;
        private WebRequest HttpRequest;
        private WebResponse HttpResponse;
        private Exception RequestException;
        private TResponse Response;

        private readonly ConvenientLogger _log;

        /// <summary>
        /// Starts unset and is set once, after the first LoadResponse stores Response; Dispose
        /// closes it.
        /// </summary>
        private ManualResetEvent AsyncResponseEvent = new ManualResetEvent(false);
        private readonly object SyncObj = new object();

        public readonly IBinding Binding;

        public readonly Func<TResponse> Factory;

        public readonly object RequestModel;

        public HttpAsyncCall(object requestModel, Func<TResponse> responseFactory, IBinding binding, ILog log)
        {
            _log = ConvenientLogger.CreateFor<HttpAsyncCall<TResponse>>(log, this);
            this.Factory = responseFactory;
            this.RequestModel = requestModel;
            this.Binding = binding;
        }

        public IAsyncResult<TResponse> BeginCall()
        {
            using (var section = _log.Section("BeginCall"))
            {
                // The return value is ignored, so the binding must fill HttpRequest for the next
                // line to work; PPBinding also throws when HttpRequest is already set, so
                // BeginCall can run only once per instance.
                Binding.Bind(RequestModel, ref this.HttpRequest);

                section.Write("BeginGetResponse");
                this.HttpAsyncResult = this.HttpRequest.BeginGetResponse(AsyncCallback, this);

                return this;
            }
        }
        public TResponse EndCall(IAsyncResult result)
        {
            // Either the inner WebRequest result or this object is accepted as the token, since
            // BeginCall hands out this.
            if (result != this.HttpAsyncResult && result != this)
                throw new InvalidOperationException("Invalid IAsyncResult");
            return LoadResponse();
        }

        protected void AsyncCallback(IAsyncResult result)
        {
            // Stored before LoadResponse so that EndGetResponse receives the completed result.
            this.HttpAsyncResult = result;
            LoadResponse();
        }

        protected virtual TResponse CreateResponse()
        {
            return CreateResponse(Binding, HttpResponse, Factory, ref RequestException);
        }

        protected virtual TResponse LoadResponse()
        {
            using (var section = _log.Section("LoadResponse"))
            {
                bool signal = false;

                // The callback and EndCall/GetResult may race: only the first to take the lock
                // calls EndGetResponse and builds the response; later callers wait for the lock
                // and return the stored Response.
                lock (SyncObj)
                {
                    if (!IsCompleted)
                    {
                        try
                        {
                            section.Write("EndGetResponse");
                            // If the callback has not run yet, EndGetResponse blocks here until
                            // the request finishes.
                            this.HttpResponse = HttpRequest.EndGetResponse(HttpAsyncResult);
                            section.Write("EndGetResponseDone");
                        }
                        catch (Exception exc)
                        {
                            section.Write("Error", exc);
                            this.RequestException = exc;
                        }
                        signal = true;

                        section.Write("CreateResponse");
                        // Runs after a failure too, so Response always holds a model, filled
                        // either from the WebResponse or from RequestException.
                        this.Response = CreateResponse();
                    }
                }

                if (signal)
                    this.AsyncResponseEvent.Set();

                return this.Response;
            }
        }

        /// <summary>
        /// Worked case: a null response with no exception becomes a "No response" error, and an
        /// exception thrown by Bind(ref, response) is caught and rerouted to Bind(ref, exception).
        /// The exception is passed by ref, so the caller's RequestException also records these
        /// derived errors.
        /// </summary>
        public static TResponse CreateResponse(IBinding bindings, WebResponse response, Func<TResponse> factory, ref Exception exception)
        {
            TResponse responseObject = factory.Invoke();
            if (response == null)
                exception = exception ?? (new Exception("No response"));

            if (exception == null)
                try
                {
                    bindings.Bind(ref responseObject, response);
                }
                catch (Exception exc) { exception = exc; }

            if (exception != null)
                bindings.Bind(ref responseObject, exception);
            return responseObject;
        }

        public TResponse GetResult()
        {
            return LoadResponse();
        }

        public object AsyncState { get; set; }

        public WaitHandle AsyncWaitHandle { get { return AsyncResponseEvent; } }

        public bool CompletedSynchronously { get { return false; } }

        /// <summary>
        /// Becomes true as soon as EndGetResponse returns or throws inside the lock, which is
        /// before Response is assigned; the wait handle marks when Response is ready.
        /// </summary>
        public bool IsCompleted { get { return (RequestException != null) || (HttpResponse != null); } }

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposingcall)
        {
            if (disposingcall)
            {
                this.AsyncResponseEvent.Close();
            }
        }
    }
}
