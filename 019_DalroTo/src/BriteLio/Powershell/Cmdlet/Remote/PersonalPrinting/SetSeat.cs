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
        /// The config on the hub, fetched before the parameters are applied to it
        /// </summary>
        public override async Task<FollowMeConfig> GetOrigin(CancellationToken ct) => await GetOriginAsync<FollowMeConfig>("GetConfig", ct);

        /// <summary>
        /// If the parameters are missing, use the values from the API
        /// </summary>
        protected override FollowMeConfig CreateModelFromParams()
        {
            // The fetched config becomes the body that is posted back.
            var response = Origin;
            if (response != null) RemoteData = response;

            // With no piped seats, every remote seat is updated, so -JobHandlingMode alone applies
            // to all seats.
            if (Seat == null)
            {
                Seat = response.SeatConfigs;
            }

            Apply();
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
        /// Changes the seats in RemoteData, before it is sent
        /// </summary>
        private void Apply()
        {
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
