/*
 * Queries personal printing servers for their version details. ExternPPServerBackend removes
 * duplicate servers by URI and asks each one through PpClient. PpClient builds a GetVersion URL,
 * performs an HTTP GET inside WebRequestExtension.TrustThumbprint using the certificate settings,
 * and parses the "[FileVersions]" section of the reply. A failure for one server is recorded in
 * that server's Error field, and the remaining servers are still queried.
 */
namespace DalroTo.BriteLio.Config.Data.Backend.PersonalPrinting.ServerCheck
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using DalroTo.BriteLio.Common.Extensions;
    using DalroTo.BriteLio.Common.Logging;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting;
    using DalroTo.BriteLio.Transport.Models.PersonalPrinting.RequestModel;

    public class ExternPPServerBackend : IExternPPServerBackend
    {
        private readonly ILogHandler _log;
        /// <summary>
        /// request object
        /// </summary>
        private readonly PpClient _ppClient;

        public ExternPPServerBackend(ILogService log)
        {
            this._log = log.GetHandler(this.GetType());
            this._ppClient = new PpClient(log);
        }

        public PPVersionResponse RequestServersVersion(PPRequestModel model)
        {
            this._log.Write(L.RequestServersVersion, "ENTER");
            // Unique by ServerUri, so a server listed twice is queried only once.
            var servers = model.PersonalPrinting.Servers.Unique(s => s.ServerUri);
            var versions = new List<PPVersion>();
            foreach (var server in servers)
            {
                var version = new PPVersion();
                try
                {
                    // Result blocks until the request finishes; a default token is passed, so the
                    // call cannot be cancelled from here.
                    version = this._ppClient.Request(server.ServerUri, PpClient.PpCommand.GetVersion, model.PersonalPrinting.Settings, default(CancellationToken)).Result;
              }
                catch (Exception e)
                {
                    // On failure, version is still the empty PPVersion created above, so only
                    // Error and, below, Url are filled.
                    version.Error = e.Message;
                }
                finally
                {
                    // finally runs on both success and failure, so each unique server contributes
                    // exactly one entry, with Url set to the configured URI.
                    this._log.Write(L.RequestServersVersion, version);
                    version.Url = server.ServerUri;
                    versions.Add(version);
                }
            }

            PPVersionResponse response = new PPVersionResponse();
            response.Versions = versions;
            this._log.Write(L.RequestServersVersion, "EXIT");
            return response;
        }

        private enum L
        {
            RequestServersVersion = 0x000,
        }
    }

    public class PpClient
    {
        /// <summary>
        /// In multiline mode this matches name=value lines. The name excludes '=', '^', '(', ')',
        /// CR and LF, and the value runs greedily up to the last digit on the line. Example:
        /// "Users=12 " gives filename "Users" and version "12".
        /// </summary>
        private const string VERSION_REGEX = @"^(?<filename>[^=^(\r)^(\n)]+)=(?<version>.*[0-9])";
        private readonly ILogHandler _log;

        public PpClient(ILogService logService)
        {
            this._log = logService.GetHandler(this.GetType());
        }

        /// <summary>
        /// Sends a command to a follow me server
        /// </summary>
        /// <param name="server">uri of the servers api</param>
        /// <param name="command">the command to send</param>
        /// <param name="ppSettings">server connection settings</param>
        /// <param name="ct">cancellation support</param>
        public async Task<PPVersion> Request(string server, PpCommand command, PPsettings ppSettings, CancellationToken ct)
        {

            this._log.Write(L.Request, "URI " + server);

            var uri = BuildUrl(server, command);
            // The URL string, the ValidateCertificate flag and the thumbprint go to
            // TrustThumbprint together with the lambda, so both the GET and the parsing run inside
            // it.
            var version = await WebRequestExtension.TrustThumbprint(async () =>
            {
                var messageResponse = await GetResponse((HttpWebRequest)uri.GET());
                return this.ParseVersionResponse(messageResponse);
            },
                uri, ppSettings.ValidateCertificate, ppSettings.CertificateThumbprint);

            return version;
        }

        /// <summary>
        /// Request the server and returns its text response
        /// </summary>
        /// <param name="request">the request to the server</param>
        private async Task<string> GetResponse(HttpWebRequest request)
        {
            var wresponse = await request.GetResponseAsync();
            var response = (HttpWebResponse)wresponse;
            // Any status other than exactly 200 OK that reaches this point is logged and raised as
            // an exception.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                var msg = $"error status code {response.StatusCode}";
                this._log.Write(L.ServerCheckStatusCode, msg);
                throw new Exception(msg);
            }

            // The response's ContentEncoding is used as the text encoding name when present;
            // otherwise Encoding.Default is used.
            var encoding = response.ContentEncoding.IsNullOrWhitespace()
                ? Encoding.Default
                : Encoding.GetEncoding(response.ContentEncoding);
            using (var responseStream = response.GetResponseStream())
            {
                if (responseStream == null)
                {
                    // An empty reply cannot be parsed later, so RequestServersVersion ends up
                    // recording an Error entry for this server.
                    return "";
                }

                var message = new StreamReader(responseStream, encoding).ReadToEnd();
                response.Close();
                return message;
            }
        }

        /// <summary>
        /// Builds the url request from the given server string and command.
        /// </summary>
        /// <param name="server">server string</param>
        /// <param name="command">command to request</param>
        /// <returns>the uri</returns>
        private static string BuildUrl(string server, PpCommand command)
        {
            var hasLastSlash = '/'.Equals(server[server.Length - 1]);
            var appendix = $"TPFM/?CMD={command}&time={DateTime.Now.Ticks}";
            return !hasLastSlash ? $"{server}/{appendix}" : $"{server}{appendix}";
        }

        /// <summary>
        /// request enumeration
        /// </summary>
        public enum PpCommand
        {
            GetVersion
        }

        private enum L
        {
            Request = 0x000,

            ServerCheckStatusCode = 0x001,
        }

        /// <summary>
        /// Parses the response from the server and returns the version response
        /// </summary>
        /// <param name="responseText">text from server response</param>
        public PPVersion ParseVersionResponse(string responseText)
        {
            // "[FileVersions]" is 14 characters long. If the marker is absent, IndexOf returns -1,
            // so start is 13 and parsing begins at character 13 of the whole text.
            var start = 
                responseText.IndexOf("[FileVersions]", StringComparison.Ordinal)
                + "[FileVersions]".Length;
            var body = responseText.Substring(start);
            var versionRegex = new Regex(VERSION_REGEX, RegexOptions.Multiline);
            var versions = versionRegex.Matches(body);

            var dict = new Dictionary<string, string>();
            foreach (Match version in versions)
            {
                // Add throws on a repeated filename, which fails the whole parse.
                dict.Add(version.Groups["filename"].Value, version.Groups["version"].Value);
            }

            // Both keys must be present, with exactly this case, or the lookup throws
            // KeyNotFoundException, which becomes the server's Error.
            return new PPVersion {
                Api = dict["TPFMSISAPIEXTENSION.DLL"],
                Users = dict["Users"]
            };
        }
    }
}
