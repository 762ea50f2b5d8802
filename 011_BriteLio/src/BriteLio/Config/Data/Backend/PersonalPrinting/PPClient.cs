/*
 * Sends one HTTP GET to a Personal Printing server and parses its version reply. Request builds
 * the URL from the command and installs a certificate validation callback. It then sends the
 * request, reads the body and parses it, clearing the callback in a finally block. The callback
 * lives in process-wide ServicePointManager state, so while a request runs it governs HTTPS
 * connections across the whole process.
 */
#region Using Directives

using BriteLio.Common.Certificates;
using BriteLio.Common.Extensions.Security;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Net.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Flurl;

#endregion

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
    public class PPClient
    {
        /// <summary>
        /// HttpWebRequest.Timeout is in milliseconds, so this is ten seconds.
        /// </summary>
        private const int Timeout = 10000;
        private readonly ILogHandler _log;

        private enum L
        {
            Request,
            ServerCheckStatusCode,
            GetCertificateValidationCallback,
            GetCertValidationDelegate
        }

        /// <summary>
        /// The member name is sent as the CMD query value, e.g. GetVersion becomes CMD=GetVersion.
        /// </summary>
        public enum PpCommand
        {
            GetVersion,
            GetCapabilities,
            GetJobList,
            DeleteJob,
            CancelPrintJob,
            PrintJob
        }

        public PPClient(ILogService logService)
        {
            _log = logService.GetHandler(GetType());
        }

        public async Task<PPVersion> Request(string server,
                                                PpCommand command,
                                                PPsettings ppSettings,
                                                CancellationToken ct)
        {
            _log.Debug($"URI {server}");
            var uri = BuildUrl(server, command);
            SetCertificateValidation(ppSettings, uri);
            var request = WebRequest.Create(uri) as HttpWebRequest;
            request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            request.Method = "GET";
            request.Timeout = Timeout;
            request.KeepAlive = false;
            request.AllowWriteStreamBuffering = false;
            request.Headers.Add("X-Lang-ID", "en");
            request.Headers.Add("X-FMP-User-Agent", "PP Ezeep Hub");
            try
            {
                var responseText = await GetResponse(request);
                // The reply is always parsed as a version list, whatever command was sent.
                return ParseVersionResponse(responseText);
            }
            finally
            {
                // Runs even when sending or parsing throws, so the callback is cleared before the
                // call ends.
                ResetCertificateValidation();
            }
        }

        /// <summary>
        /// GetResponseAsync already throws WebException for error statuses, so this check catches
        /// the remaining non-200 codes. The Content-Encoding header value is used as the encoding
        /// name, with Encoding.Default when it is empty. A null stream gives an empty string.
        /// </summary>
        private async Task<string> GetResponse(HttpWebRequest request)
        {
            var response = (HttpWebResponse)await request.GetResponseAsync();
            if (response.StatusCode != HttpStatusCode.OK)
            {
                //initial  check - if we get a statucode other than OK we wont go further here.
                var errorText = $"error status code {response.StatusCode}";
                _log.Debug(errorText);
                throw new Exception(errorText);
            }

            var encoding = string.IsNullOrEmpty(response.ContentEncoding)
                ? System.Text.Encoding.Default
                : System.Text.Encoding.GetEncoding(response.ContentEncoding);
            using (var responseStream = response.GetResponseStream())
            {
                if (responseStream == null)
                {
                    return "";
                }
                var responseText = new StreamReader(responseStream, encoding).ReadToEnd();
                response.Close();
                return responseText;
            }
        }

        private static void ResetCertificateValidation()
        {
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
        }

        private void SetCertificateValidation(PPsettings settings, Uri uri)
        {
            var callback = GetCertValidationDelegate(settings.ValidateCertificate, settings.CertificateThumbprint);
            new CustomCertPolicy().SetValidationCallback(uri, callback);
            System.Net.ServicePointManager.ServerCertificateValidationCallback = callback;
            // MaxServicePointIdleTime is process-wide and in milliseconds, so idle connections
            // anywhere in the process close after 0.1 seconds.
            System.Net.ServicePointManager.MaxServicePointIdleTime = 100;
        }

        private static Uri BuildUrl(string server, PpCommand cmnd)
        {
            string urlpath;

            var hasSlash = '/'.Equals(server[server.Length - 1]);
            urlpath = $"TPFM/?CMD={cmnd}&time={DateTime.Now.Ticks}";
            return new Uri(hasSlash ? $"{server}{urlpath}" : $"{server}/{urlpath}");
        }

        /// <summary>
        /// Each validation call runs ThumbprintCertValidator with the given flag and thumbprint and
        /// logs its result.
        /// </summary>
        private RemoteCertificateValidationCallback GetCertValidationDelegate(bool validate, string thumbprint)
        {
            _log.Information($"vailidate {validate} thumbprint {thumbprint}");
            var certvalidator = new ThumbprintCertValidator(validate, thumbprint, _log);
            RemoteCertificateValidationCallback vdelegate =
                (a, b, c, d) =>
                {
                    var ret = certvalidator.IsServerCertValid(a, b, c, d);
                    _log.Information(ret);
                    return ret;
                };
            return vdelegate;
        }

        /// <summary>
        /// In multiline mode a line such as "Users=2.1.0" gives filename "Users" and version
        /// "2.1.0". The version runs greedily to the last digit on its line. The name may not
        /// contain '=', '^', '(', ')' or line breaks.
        /// </summary>
        private const string VERSION_REGEX = "^(?<filename>[^=^(\\r)^(\\n)]+)=(?<version>.*[0-9])";

        public PPVersion ParseVersionResponse(string responseText)
        {
            // "[FileVersions]" is 14 characters long. When it is absent, IndexOf gives -1, so
            // parsing starts at offset 13 instead of failing, and a reply shorter than 13
            // characters throws.
            var indexVersions = responseText.IndexOf("[FileVersions]", StringComparison.Ordinal) + "[FileVersions]".Length;
            var endSubstring = responseText.Substring(indexVersions);
            var matches = new Regex(VERSION_REGEX, RegexOptions.Multiline).Matches(endSubstring);

            var versionDictionary = new Dictionary<string, string>();

            foreach (Match m in matches)
            {
                // A file name that appears twice makes Add throw ArgumentException.
                versionDictionary.Add(m.Groups["filename"].Value, m.Groups["version"].Value);
            }

            // Both keys must be present, or the lookup throws KeyNotFoundException.
            return new PPVersion { Api = versionDictionary["TPFMSISAPIEXTENSION.DLL"], Users = versionDictionary["Users"] };
        }
    }
}
