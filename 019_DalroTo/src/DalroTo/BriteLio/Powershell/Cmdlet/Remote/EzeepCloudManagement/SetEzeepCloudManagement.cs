/*
 * Switches ezeep cloud management on or off by posting an enabled flag to the EzeepGateway
 * controller's Config action. The flag comes from a piped configuration or the IsActive switch.
 * The server's answer is deserialized into a task reference and returned.
 */
using BriteLio.Transport.Models.EzeepHubGateway;
using System;
using System.Management.Automation;
using Flurl.Http;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.EzeepCloudManagement
{
    [Cmdlet(VerbsCommon.Set, NounPrefix + "EzeepCloudManagement")]
    public class SetEzeepCloudManagement : CmdletBase<EzeepHubGatewayBase, global::BriteLio.Transport.Models.Tasks.TaskReference>
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "piped")]
        public EzeepHubGatewayBase Config { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ParameterSetName = "manuel")]
        public bool IsActive { get; set; }
        public SetEzeepCloudManagement() : base(controllerName: "EzeepGateway",
                                                method: "Config")
        {
        }


        /// <summary>
        /// A piped Config's Enabled value takes precedence, and IsActive is used only when Config
        /// is null. Only Enabled is copied, so other members of a piped configuration are not sent.
        /// </summary>
        protected override EzeepHubGatewayBase CreateModelFromParams()
        {
            return new EzeepHubGatewayBase
            {
                Enabled = Config?.Enabled ?? IsActive
            };
        }

        /// <summary>
        /// The posted model is the one built by CreateModelFromParams, and the JSON response is
        /// read as a TaskReference.
        /// </summary>
        protected override async System.Threading.Tasks.Task<global::BriteLio.Transport.Models.Tasks.TaskReference> Execute(EzeepHubGatewayBase param, System.Threading.CancellationToken ct)
        {
            return await FlurlClient
                .Request()
                .PostJsonAsync(param, cancellationToken: ct)
                .ReceiveJson<global::BriteLio.Transport.Models.Tasks.TaskReference>();
        }
    }
}
