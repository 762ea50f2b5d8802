using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;

using DalroTo.Common.Logging;
using DalroTo.Common.Logging.Implementation.Logs;
using DalroTo.PersonalPrinting.Protocol.Models.Attributes;
using DalroTo.PersonalPrinting.Protocol.Models.Requests;

namespace DalroTo.PersonalPrinting.Protocol.Bindings
{
    /// <summary>
    /// this bind creates a request by interpreting the 
    /// attributes associated with the request and its
    /// properties
    /// </summary>
    public class PPRequestBinding : IRequestBinding
    {
        protected Uri Url;
        protected bool KeepAlive;
        protected int Timeout;

        private readonly ConvenientLogger _log;

        /// <summary>
        /// default main constructor for working real world implementation
        /// to avoid binding to any specific logger, its design goal is to be logger-agnostic
        /// otherwise too many combinational constructors must be created depending on binding scenarios
        /// this will provide both logger-agnosticism via the logging interface and it will also
        /// reduce the number of combinational constructors.
        /// </summary>
        /// <param name="url">url of the server and fpo port plus urlpath</param>
        /// <param name="keepalive">whether to try to keep the connection alive</param>
        /// <param name="timeout">timeout on any activity "begin" or "end" method that is wrapped by the protocol implementation</param>
        public PPRequestBinding(Uri url, bool keepalive, int timeout, ILog log)
        {
            _log = ConvenientLogger.CreateFor<PPRequestBinding>(log, this);

            Url = url;
            Timeout = timeout;
            KeepAlive = keepalive;
        }


        /// <summary>
        /// creates the web request for the given request model
        /// </summary>
        /// <param name="request"></param>
        /// <returns>the web request bound to the request model</returns>
        public virtual WebRequest GetRequest(ClientRequest request)
        {
            using (var section = _log.Section("GetRequest(request)"))
            {
                if (request == null)
                    throw new ArgumentNullException("request");

                section.Write("request", request);

                // Headers are added last so they follow method, timeout, keep-alive and the
                // Authorization header on the same request.
                HttpWebRequest req = CreateHttpWebRequest(request);

                req.Method = GetMethod(request);
                // Timeout is in milliseconds, as HttpWebRequest.Timeout expects; the short
                // PPBinding constructor passes 30000, i.e. 30 seconds.
                req.Timeout = GetTimeout(request);
                req.KeepAlive = GetKeepAlive(request);

                Authenticate(request, req);

                foreach (KeyValuePair<string, string> header in GetHeaders(request))
                    req.Headers.Add(header.Key, header.Value);

                return req;
            }
        }

        public virtual void Authenticate(ClientRequest request, WebRequest req)
        {
            using (_log.Section("Authenticate(request, req)"))
            {
                {
                    AuthenticatedRequest authreq = request as AuthenticatedRequest;
                    // Requests without an identity go out with no Authorization header; only
                    // UsernamePasswordIdentity is accepted, any other identity type throws.
                    if (authreq != null && authreq.Identity != null)
                    {
                        UsernamePasswordIdentity upidentity = (authreq.Identity as UsernamePasswordIdentity);
                        if (upidentity == null)
                            throw new NotImplementedException("Unsupported identity type " + Convert.ToString(authreq.Identity));

                        req.Headers.Add("Authorization",
                            PPRequestBinding.CreateAuthorizationString(
                                upidentity.UserName, upidentity.Password));
                    }
                }
            }
        }

        public static string CreateAuthorizationString(
            string userName, string password)
        {
            // HTTP Basic scheme: "user:pw" encoded as UTF-8 then Base64, e.g. "a:b" becomes "Basic
            // YTpi".
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(
                string.Format("{0}:{1}", userName, password)));
        }

        public virtual HttpWebRequest CreateHttpWebRequest(ClientRequest Request)
        {
            // The as-cast yields null for non-HTTP schemes, which makes the setters in GetRequest
            // fail.
            return WebRequest.Create(GetUri(Request)) as HttpWebRequest;
        }

        public virtual IEnumerable<KeyValuePair<string, string>> GetHeaders(ClientRequest Request)
        {
            using (var logheaders = _log.Section("GetHeaders()"))
            {
                // NonPublic is included, so non-public properties marked as headers are sent too.
                PropertyInfo[] props = Request.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
                foreach (PropertyInfo prop in props)
                {
                    if ((prop.GetCustomAttributes(typeof(XHeaderAttribute), true)).Count() == 0)
                        continue;
                    string key = prop.GetDescription();
                    object value = prop.GetValue(Request, null);
                    var kvp = new KeyValuePair<string, string>(
                        key,
                        Convert.ToString(value));

                    logheaders.Write("header", kvp);

                    // Lazy iterator: reflection and logging run while GetRequest enumerates, and
                    // the section stays open until enumeration ends.
                    yield return kvp;
                }
            }
        }

        public virtual bool GetKeepAlive(ClientRequest Request)
        {
            using (var section = _log.Section("GetKeepAlive()"))
            {
                bool ret = KeepAlive;
                section.Write("outcome", ret);
                return ret;
            }
        }

        public virtual string GetMethod(ClientRequest Request)
        {
            using (var section = _log.Section("GetMethod()"))
            {
                string ret = "GET";
                section.Write("outcome", ret);
                return ret;
            }
        }

        public virtual int GetTimeout(ClientRequest Request)
        {
            using (var section = _log.Section("GetTimeout()"))
            {
                int ret = Timeout;
                section.Write("outcome", ret);
                return ret;
            }
        }

        public virtual string GetUri(ClientRequest Request)
        {
            using (var section = _log.Section("GetUri()"))
            {
                StringBuilder sb = new StringBuilder();
                string cmd = Request.GetType().GetDescription();
                Uri url = Url;
                // The leading slash makes the path absolute, replacing any path in Url; if
                // TryCreate fails, url becomes null and only the parameters are appended.
                Uri.TryCreate(url, String.Format("/TPFM/?Cmd={0}", Uri.EscapeDataString(cmd)), out url);

                // first and mandatory is the base url
                sb.Append(url);

                // now add all the properties
                foreach (var prop in Request.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy))
                {
                    if ((prop.GetCustomAttributes(typeof(XParameterAttribute), true)).Count() == 0)
                        continue;

                    string key = prop.GetDescription();
                    string value = Convert.ToString(prop.GetValue(Request, null));

                    // Empty or null parameters are omitted entirely; e.g. Cmd "Print" with
                    // Copies=2 and empty Name gives "/TPFM/?Cmd=Print&Copies=2".
                    if (string.IsNullOrEmpty(value))
                        continue;

                    // Key and value are escaped separately so "&" or "=" inside a value cannot
                    // split a parameter.
                    sb.AppendFormat("&{0}={1}", Uri.EscapeDataString(key), Uri.EscapeDataString(value));
                }

                string outcome = sb.ToString();
                section.Write("outcome", outcome);

                return outcome;
            }
        }
    }
}
