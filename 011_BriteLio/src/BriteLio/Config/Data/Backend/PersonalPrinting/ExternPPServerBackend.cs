/*
 * Asks each distinct Personal Printing server for its version and collects one result per server.
 * A failure is recorded as that entry's error text instead of being thrown.
 */
#region Using Directives

using BriteLio.Common.Extensions;
using BriteLio.Common.Logging;
using BriteLio.Transport.Models.PersonalPrinting;
using BriteLio.Transport.Models.PersonalPrinting.RequestModel;
using System;
using System.Collections.Generic;

#endregion

namespace BriteLio.Config.Data.Backend.PersonalPrinting
{
    public class ExternPPServerBackend : IExternPPServerBackend
    {
        private readonly ILogHandler _log;
        private readonly PPClient _ppClient;

        public ExternPPServerBackend(ILogService log)
        {
            _log = log.GetHandler(GetType());
            _ppClient = new PPClient(log);
        }

        public PPVersionResponse RequestServersVersion(PPRequestModel model)
        {
            _log.Information("RequestServersVersion");

            // Servers are reduced with Unique keyed on ServerUri, so a URI listed twice is queried
            // once.
            var servers = model.PersonalPrinting.Servers.Unique(s => s.ServerUri);

            var versionList = new List<PPVersion>();

            foreach (var server in servers)
            {
                var ppVersion = new PPVersion();
                try
                {
                    // Result blocks until the request finishes; a faulted task throws
                    // AggregateException, so the recorded error is that wrapper's message.
                    ppVersion = _ppClient.Request(server.ServerUri, PPClient.PpCommand.GetVersion,
                        model.PersonalPrinting.Settings, default).Result;
                }
                catch (Exception e)
                {
                    ppVersion.Error = e.Message;
                }
                finally
                {
                    // The finally block runs on success and failure alike, so every server yields
                    // an entry whose Url is its ServerUri. On failure the entry is the empty
                    // PPVersion created above plus the error.
                    _log.Information(ppVersion);
                    ppVersion.Url = server.ServerUri;
                    versionList.Add(ppVersion);
                }
            }

            var ppVersionResponse = new PPVersionResponse();
            ppVersionResponse.Versions = versionList;

            _log.Information("EXIT");
            return ppVersionResponse;
        }
    }
}
