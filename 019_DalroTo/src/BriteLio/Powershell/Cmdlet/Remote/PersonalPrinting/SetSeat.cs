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
    /// SetSeat
    /// </summary>
    [System.Management.Automation.Cmdlet(VerbsCommon.Set, "MibeZaPPSeat")]
    public class SetSeat : CmdletBase<FollowMeConfig, FollowMeConfig>
    {
        private FollowMeConfig RemoteData;

        /// <summary>
        /// Optional: the Object param
        /// </summary>
        [Parameter(Mandatory = false, ValueFromPipeline = true)]
        public SeatConfig[] Seat { get; set; }

        /// <summary>
        /// Optional: the name
        /// </summary>
        [Parameter(Mandatory = false)]
        public string Name { get; set; }

        /// <summary>
        /// Optional: the JobHandlingMode param
        /// </summary>
        [Parameter(Mandatory = false)]
        public JobHandlingMode? JobHandlingMode { get; set; }

        /// <summary>
        /// If the parameters are missing, use the values from the API
        /// </summary>
        protected override FollowMeConfig CreateModelFromParams()
        {
            // Blocks on the async fetch because CreateModelFromParams is synchronous. The fetched
            // config becomes the body that is posted back.
            var response = GetOriginAsync<FollowMeConfig>("GetConfig", TokenSource.Token).Result;
            if (response != null) RemoteData = response;

            // With no piped seats, every remote seat is updated, so -JobHandlingMode alone applies
            // to all seats.
            if (Seat == null)
            {
                Seat = response.SeatConfigs;
            }

            return RemoteData;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SetSeat()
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
        /// Write the result
        /// </summary>
        protected override void ProcessResult(FollowMeConfig result)
        {
            // Edits the RemoteData objects in place after Execute has already run. Whether they
            // are posted depends on CmdletBase ordering.
            foreach (var seat in Seat)
            {
                WriteVerbose(seat.SeatName);

                // Seats are matched by name, so a renamed or unknown seat fails here.
                var obj = RemoteData.SeatConfigs.SingleOrDefault(p => p.SeatName == seat.SeatName);
                CmdletUtility.ThrowIfNotFound(obj, $"For Seat: {seat.SeatName}");

                // An explicit -JobHandlingMode takes precedence over each piped seat's own value.
                obj.JobHandlingMode = JobHandlingMode ?? seat.JobHandlingMode;
            }
        }
    }
}
