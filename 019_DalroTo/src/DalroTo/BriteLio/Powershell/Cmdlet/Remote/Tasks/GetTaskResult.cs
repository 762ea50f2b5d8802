/*
 * Fetches the result of a remote task with a GET. The task is named by a TaskReference that is
 * either built from TaskId and TimeOut or piped in whole, and the reference is sent as query
 * parameters. Error strings in the result are passed through Translate before base.ProcessResult
 * handles the output.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Flurl;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl.Http;
using BriteLio.Transport.Models.Tasks;
using DalroTo.BriteLio.Powershell.Cmdlet;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Tasks {
    [Cmdlet(VerbsCommon.Get, "MibeZaTaskResult")]
    public class GetTaskResult : CmdletBase<TaskReference, TaskResult> {

        public GetTaskResult() : base("Tasks", "GetResult") { }
        
        /// <summary>
        /// ValueFromPipeline is set, so a piped string binds here as the task id.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "manual", Position = 0, ValueFromPipeline = true)]
        public string TaskId { get; set; }

        /// <summary>
        /// Optional. When omitted it stays TimeSpan.Zero, a value type and never null, so
        /// NullValueHandling.Remove does not drop it from the query.
        /// </summary>
        [Parameter(Mandatory = false, ParameterSetName = "manual", Position = 1)]
        public TimeSpan TimeOut { get; set; }
        
        
        //piped
        [Parameter(Mandatory = true, ValueFromPipeline = true, ParameterSetName = "piped")]
        public TaskReference Reference { get; set; }

        protected override TaskReference CreateModelFromParams() {
            var reference = Reference;
            // A piped reference is used as it is. A new one is built only in the manual set.
            if (reference == null) {
                reference = new TaskReference();
                reference.TaskId = this.TaskId;
                reference.TimeOut = this.TimeOut;
            }

            return reference;
        }

        protected override async Task<TaskResult> Execute(TaskReference param, CancellationToken ct) {
            return await FlurlClient
                .Request()
                .SetQueryParams(param, NullValueHandling.Remove)
                .GetJsonAsync<TaskResult>(cancellationToken: ct);
        }

        protected override void ProcessResult(TaskResult result) {
            // A null Errors array is passed on untouched. Otherwise the array is replaced by its
            // translated entries before base.ProcessResult runs.
            if (result?.Errors != null) {
                result.Errors = this.Translate(result.Errors).ToArray();
            }
            base.ProcessResult(result);
        }
    }
}
