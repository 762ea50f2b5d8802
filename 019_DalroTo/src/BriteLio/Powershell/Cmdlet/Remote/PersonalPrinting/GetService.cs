/*
 * Fetches the personal printing config with a GET request and writes its service entries to the
 * pipeline. It writes all of them, or only those picked by service object, config ID or comment.
 * Execute returns the deserialized FollowMeConfig, and ProcessResult filters one. Services with a
 * null ConfigId are not written.
 */
using System;
using System.Collections.Generic;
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
    /// GetService
    /// </summary>
    [System.Management.Automation.Cmdlet(VerbsCommon.Get, "RenbeZo")]
    [OutputType(typeof(ServiceConfig))]
    public class GetService : CmdletBase<FollowMeConfig, FollowMeConfig>
    {
        /// <summary>
        /// The config ID of the entity
        /// </summary>
        [Parameter(ValueFromPipeline = true, Mandatory = true, ParameterSetName = "byId", Position = 0)]
        public string[] ConfigId { get; set; } = new string[0];

        /// <summary>
        /// The comment of an Object
        /// </summary>
        [Parameter(ValueFromPipeline = true, Mandatory = true, ParameterSetName = "byComment", Position = 0)]
        public string[] Comment { get; set; } = new string[0];

        /// <summary>
        /// The Object param
        /// </summary>
        [Parameter(ValueFromPipeline = true, ParameterSetName = "byObject", Mandatory = false, Position = 0)]
        public ServiceConfig[] Service { get; set; } = new ServiceConfig[0];

        /// <summary>
        /// Constructor
        /// </summary>
        public GetService()
        : base("PersonalPrinting", "GetConfig")
        { }

        /// <summary>
        /// Make the remote call
        /// </summary>
        protected override async Task<FollowMeConfig> Execute(FollowMeConfig param, CancellationToken ct)
        {
            // Sends a GET on FlurlClient and deserializes the whole JSON body into FollowMeConfig.
            // param is not used, and ct cancels the request.
            return await FlurlClient.Request().GetJsonAsync<FollowMeConfig>(HttpCompletionOption.ResponseContentRead, ct);
        }

        /// <summary>
        /// Output follows the order of the loops below: services, then config IDs, then comments.
        /// An entry matched by several parameters is written more than once.
        /// </summary>
        protected override void ProcessResult(FollowMeConfig data)
        {
            var selected = new List<ServiceConfig>();
            // select by param
            if (!Service.Any() && !Comment.Any() && !ConfigId.Any())
            {
                // With no filter given, every service is taken, still subject to the ConfigId
                // check at the end.
                selected.AddRange(data.ServiceConfigs);
            }
            else
            {
                foreach (var svc in Service)
                {
                    // Matches on RevisionHash only. SingleOrDefault yields null when nothing
                    // matches and throws InvalidOperationException when two services share the
                    // hash.
                    var obj = data.ServiceConfigs.SingleOrDefault(o => o.RevisionHash == svc.RevisionHash);
                    CmdletUtility.ThrowIfNotFound(obj, $"For {"Service"}: {svc.RevisionHash}");
                    selected.Add(obj);
                }
                foreach (var byId in ConfigId)
                {
                    var obj = data.ServiceConfigs.SingleOrDefault(o => o.ConfigId == byId);
                    CmdletUtility.ThrowIfNotFound(obj, $"For ConfigId: {byId}");
                    selected.Add(obj);
                }
                foreach (var byComment in Comment)
                {
                    // A comment matches on equality or as a substring, so "Lab" matches both "Lab"
                    // and "Lab 2". Two such hits make SingleOrDefault throw rather than pick one.
                    // The null check keeps Contains off services without a comment.
                    var obj = data.ServiceConfigs.SingleOrDefault(p => p.Comment == byComment || (p.Comment != null && p.Comment.Contains(byComment)));
                    CmdletUtility.ThrowIfNotFound(obj, $"For Comment: {byComment}");
                    selected.Add(obj);
                }
            }

            // Entries with a null ConfigId are dropped here, even when a parameter selected them
            // explicitly.
            foreach (var obj in selected.Where(o => o.ConfigId != null))
            {
                WriteObject(obj);
            }
        }
    }
}
