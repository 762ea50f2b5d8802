using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Management.Automation;
using Flurl;
using Flurl.Http;
using BriteLio.Transport.Models.PersonalPrinting;
using DalroTo.BriteLio.Powershell.Cmdlet;

namespace BriteLio.Powershell.Cmdlet.Remote.PersonalPrinting
{

    /// <summary>
    /// SetService
    /// </summary>
    [System.Management.Automation.Cmdlet(VerbsCommon.Set, "RenbeZo")]
    public class SetService : CmdletBase<FollowMeConfig, FollowMeConfig>
    {
        private FollowMeConfig RemoteData;

        /// <summary>
        /// Optional: the Object param
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = true)]
        public ServiceConfig[] Service { get; set; }

        /// <summary>
        /// Optional: the URI where the Output Gateway is located
        /// </summary>
        [Parameter(Mandatory = false)]
        public string ServerUri { get; set; }

        /// <summary>
        /// Optional: the ID of the printer this service will print to
        /// </summary>
        [Parameter(Mandatory = false)]
        public string PrinterId { get; set; }

        /// <summary>
        /// Optional: arbitrary note
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Comment { get; set; }

        /// <summary>
        /// Optional: the PIN to authenticate with at the Output Gateway
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Pin { get; set; }

        /// <summary>
        /// The config on the hub, fetched before the parameters are applied to it
        /// </summary>
        public override async Task<FollowMeConfig> GetOrigin(CancellationToken ct) => await GetOriginAsync<FollowMeConfig>("GetConfig", ct);

        /// <summary>
        /// If the parameters are missing, use the values from the API
        /// </summary>
        protected override FollowMeConfig CreateModelFromParams()
        {
            // The fetched config is posted back as the whole config with the per-service edits
            // merged in.
            var request = Origin;
            RemoteData = request;

            // Without piped services, all remote services are targeted, so a single -Pin or
            // -ServerUri would change every one of them.
            if (Service == null)
            {
                Service = request.ServiceConfigs;
            }

            Apply();
            return RemoteData;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SetService()
        : base("PersonalPrinting", "SetConfig")
        { }

        /// <summary>
        /// Make the remote call
        /// </summary>
        protected override async Task<FollowMeConfig> Execute(FollowMeConfig param, CancellationToken ct)
        {
            return await FlurlClient.Request().PostJsonAsync(param, HttpCompletionOption.ResponseContentRead, ct)
                .ReceiveJson<FollowMeConfig>();
        }

        /// <summary>
        /// Changes the services in RemoteData, before it is sent
        /// </summary>
        private void Apply()
        {
            // Each piped service must match an existing service by RevisionHash, and a stale hash
            // fails the lookup.
            foreach(var svc in Service)
            {
                WriteVerbose(svc.Comment);

                var obj = RemoteData.ServiceConfigs.SingleOrDefault(p => p.RevisionHash == svc.RevisionHash);
                CmdletUtility.ThrowIfNotFound(obj, $"For {"Service"}: {svc.RevisionHash}");

                // Explicit parameters take precedence over piped values only for Comment, Pin,
                // ServerUri and PrinterId. All other fields are always copied from the piped
                // object.
                obj.Comment = Comment ?? svc.Comment;
                obj.ConfigId = svc.ConfigId;
                obj.CopiesToPrint = svc.CopiesToPrint;
                obj.DeleteJobAfterPrinting = svc.DeleteJobAfterPrinting;
                obj.LangId = svc.LangId;
                obj.MaxJobs = svc.MaxJobs;
                obj.Pin = Pin ?? svc.Pin;
                obj.ServerUri = ServerUri ?? svc.ServerUri;
                obj.PrinterId = PrinterId ?? svc.PrinterId;
                obj.RequireProgress = svc.RequireProgress;
                obj.UserAgent = svc.UserAgent;
            }
        }
    }
}
