/*
 * Builds GET and POST WebRequest objects from URL strings, deserializes JSON responses into typed
 * objects, adds headers, and runs a delegate while the process-wide certificate validation
 * settings on ServicePointManager are temporarily replaced. Response performs the network call and
 * hands the text body to Json.NET. TrustAll and TrustThumbprint share one lock. Each saves the
 * global settings, installs its own, runs the action, then restores the saved values in a finally
 * block. Requests that should use the replaced settings must therefore be made inside the action.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DalroTo.BriteLio.Common.Certificates;
using DalroTo.BriteLio.Common.Extensions.Security;
using DalroTo.BriteLio.Common.Logging;

namespace DalroTo.BriteLio.Common.Extensions
{
    /// <summary>
    /// <see cref="System.Net.WebRequest"/> extenstion for deprecated related versions of .Net Framework.
    /// </summary>
    [Obsolete("DEPRECATED if using aps .net 451 +")]
    static class WebRequestExtension
    {
        public static WebRequest GET(this string url)
        {
            WebRequest request = WebRequest.Create(url);
            request.Method = "GET";
            return request;
        }
        public static WebRequest POST(this string url, byte[] data, string contentType = "form-data")
        {
            WebRequest request = WebRequest.Create(url);
            request.Method = "POST";
            // A null data array gives a length of zero, so no request stream is opened and no body
            // is written.
            request.ContentLength = data?.Length ?? 0;
            request.ContentType = contentType;

            if (request.ContentLength > 0)
            {
                // The body is written before the request is returned, and disposing the stream
                // completes it.
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }
            }

            return request;
        }
        public static T Response<T>(this WebRequest request)
        {
            // GetResponse is where the request is actually sent. The whole body is read as text,
            // so T must match the JSON shape.
            using (TextReader reader = new StreamReader(request?.GetResponse()?.GetResponseStream()))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }
        /// <summary>
        /// ServicePointManager settings are static and shared by the whole process. Holding this
        /// lock for the entire action keeps the two wrappers from overwriting each other's settings
        /// mid-call.
        /// </summary>
        private static readonly object SettingsLock = new object();

        public static T TrustAll<T>(this Func<T> action, string url)
        {
            lock (SettingsLock)
            {
                // Saved so the finally block can put them back whether the action returns or
                // throws.
                var oldP = ServicePointManager.CertificatePolicy;
                var oldCallback = ServicePointManager.ServerCertificateValidationCallback;
                var oldProtocol = ServicePointManager.SecurityProtocol;

                var target = new Uri(url);
                // For requests to other hosts, this falls back to the previously installed
                // callback. If there was none, it passes only when there are no SSL policy errors.
                var callback = new RemoteCertificateValidationCallback((a, c, chain, err) =>
                    (a is HttpWebRequest req && string.Equals(req.RequestUri?.Host, target.Host, StringComparison.OrdinalIgnoreCase))
                    || (oldCallback != null ? oldCallback(a, c, chain, err) : err == SslPolicyErrors.None));

                var p = new CustomCertPolicy();
                p.SetValidationCallback(new Uri(url), callback);

                ServicePointManager.CertificatePolicy = p;

                ServicePointManager.ServerCertificateValidationCallback = callback;
                // Tls, Tls11 and Tls12 are enabled together only while the action runs.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls |
                                                       SecurityProtocolType.Tls11 |
                                                       SecurityProtocolType.Tls12;

                try
                {
                    return action();
                }
                finally
                {
                    ServicePointManager.CertificatePolicy = oldP;
                    ServicePointManager.ServerCertificateValidationCallback = oldCallback;
                    ServicePointManager.SecurityProtocol = oldProtocol;
                }
            }
        }

        public static T TrustThumbprint<T>(this Func<T> action, string url, bool validate, string thumbprint)
        {
            lock (SettingsLock)
            {
                var oldP = ServicePointManager.CertificatePolicy;
                var oldCallback = ServicePointManager.ServerCertificateValidationCallback;

                var p = new CustomCertPolicy();
                // The same callback is registered for this URL on the custom policy and as the
                // global callback.
                var callback = GetCertValidationDelegate(validate, thumbprint);

                p.SetValidationCallback(new Uri(url), callback);

                ServicePointManager.CertificatePolicy = p;
                ServicePointManager.ServerCertificateValidationCallback = callback;
                try
                {
                    return action();
                }
                finally
                {
                    // Only the two validation settings are restored, because this method leaves
                    // the security protocol unchanged.
                    ServicePointManager.CertificatePolicy = oldP;
                    ServicePointManager.ServerCertificateValidationCallback = oldCallback;
                }
            }
        }

        private static RemoteCertificateValidationCallback GetCertValidationDelegate(bool validate, string thumbprint)
        {
            // A new validator with a no-op log service is built on every validation call, so no
            // state carries between handshakes.
            return (a, b, c, d) => new ThumbprintCertValidator(validate, thumbprint, new NoLogService()).IsServerCertValid(a, b, c, d);
        }

        public static WebRequest AddHeader(this WebRequest request, IEnumerable<KeyValuePair<string,string>> headerValues = null)
        {
            // A null collection leaves the request untouched.
            if (headerValues == null) return request;
            foreach (var header in headerValues)
            {
                // Entries with a blank name are skipped. A blank or whitespace-only value is sent
                // as an empty string, so ("X-Id", "  ") adds X-Id with an empty value.
                if (string.IsNullOrWhiteSpace(header.Key)) continue;
                if (string.IsNullOrWhiteSpace(header.Value))
                    request.Headers.Add(header.Key, string.Empty);
                else
                    request.Headers.Add(header.Key, header.Value);
            }
            return request;
        }
    }
}
