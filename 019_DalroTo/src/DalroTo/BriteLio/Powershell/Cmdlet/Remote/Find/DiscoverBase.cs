/*
 * Base for discovery cmdlets: it gathers the remote and local endpoints to probe and relays the
 * discovery manager's events to the pipeline. BeginProcessingAsync subscribes to the manager and
 * seeds the multicast and broadcast targets. ProcessRecordAsync runs per pipeline input and sorts
 * each NetworkInterfaces entry into either an extra target address or a physical-address filter.
 * EndProcessingAsync turns the filtered local interfaces into endpoints and hands both sets to the
 * subclass's ExecuteAsync, while received results are deduplicated by physical address before
 * being written.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Threading.Tasks;
using DalroTo.LorriVel.Discovery.Manager;
using System;
using BriteLio.Powershell.Properties;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Find
{
    public abstract class DiscoverBase : AsyncPsCmdletBase
    {
        private readonly List<string> acceptedPhysicalAddresses = new List<string>();
        /// <summary>
        /// Keyed by Physical, and the first result per key wins. This holds even for a result with
        /// a blank Address that was never written, so later results for the same key are dropped.
        /// </summary>
        private readonly Dictionary<string, DiscoveryManagerResult> handledResults = new Dictionary<string, DiscoveryManagerResult>();
        /// <summary>
        /// Snapshot of the local interfaces, taken when the cmdlet object is constructed rather
        /// than when processing ends.
        /// </summary>
        private readonly IEnumerable<InterfaceInformation> information = InterfaceInformation.GetAll();
        private readonly List<IPEndPoint> remEndPoints = new List<IPEndPoint>();
        protected readonly DiscoveryManager manager = CreateManagerFromSettings();

        protected DiscoverBase()
        {
        }

        [Parameter(
            Mandatory = false,
            Position = 0,
            ValueFromPipeline = true,
            ValueFromPipelineByPropertyName = true)]
        public string[] NetworkInterfaces { get; set; } = new string[0];

        /// <summary>
        /// A public field rather than a property; its value sets the port of every remote and local
        /// endpoint built here.
        /// </summary>
        [Parameter(
            Mandatory = false)]
        public int DiscoveryPort = Settings.Default.DiscoveryPort;        

        protected override Task BeginProcessingAsync()
        {
            this.manager.ErrorOccured += this.ManagerOnErrorOccured;
            this.manager.ResultReceived += this.ManagerOnResultReceived;

            var discoveryMulticast = new IPEndPoint(manager.MulticastAdrReq, DiscoveryPort);
            var broadcast = new IPEndPoint(IPAddress.Broadcast, DiscoveryPort);
            this.remEndPoints.AddRange(new[] { discoveryMulticast, broadcast });

            return base.BeginProcessingAsync();
        }

        protected override Task ProcessRecordAsync()
        {
            // parse for IPAddress or Interface names
            foreach (string m in this.NetworkInterfaces)
            {
                Debug.WriteLine($"Add Adapter {m}");

                if (IPAddress.TryParse(m, out var ip))
                {
                    this.remEndPoints.Add(new IPEndPoint(ip, this.DiscoveryPort));   
                }
                else
                {
                    this.acceptedPhysicalAddresses.Add(m);
                }
            }

            return base.ProcessRecordAsync();
        }

        protected override async Task EndProcessingAsync()
        {
            var localIEndPoints = InterfaceInformation
                .Filter(this.information, this.acceptedPhysicalAddresses)
                .Select(i => new IPEndPoint(i.IpAddress, this.DiscoveryPort))
                .ToArray();

            // The remote list holds the multicast and broadcast endpoints plus every address
            // gathered across all pipeline records.
            await this.ExecuteAsync(this.remEndPoints, localIEndPoints).ConfigureAwait(false);
        }

        protected abstract Task ExecuteAsync(IEnumerable<IPEndPoint> remEndPoints, IEnumerable<IPEndPoint> locEndPoints);

        private void ManagerOnResultReceived(object sender, DiscoveryManagerResult discoveryManagerResult)
        {
            if (this.handledResults.ContainsKey(discoveryManagerResult.Physical))
            {
                return;
            }

            this.handledResults.Add(discoveryManagerResult.Physical, discoveryManagerResult);

            if(!string.IsNullOrWhiteSpace(discoveryManagerResult.Address))
                this.WriteObject(discoveryManagerResult);
        }

        private void ManagerOnErrorOccured(object sender, Exception exception)
        {
            // Cancellation is not reported; every other exception becomes an error record with
            // category AuthenticationError.
            if (exception is OperationCanceledException)
            {
                return;
            }

            this.WriteError(
                new ErrorRecord(
                    exception,
                    "079864B4-7990-42CD-88F2-290D7E29061A",
                    ErrorCategory.AuthenticationError,
                    this));
        }

        private static DiscoveryManager CreateManagerFromSettings()
        {
            // IPAddress.Parse throws on a malformed setting, which surfaces when the field
            // initialiser runs during construction.
            return new DiscoveryManager { MulticastAdrReq = IPAddress.Parse(Settings.Default.DiscoveryMcAddress), Timeout = Settings.Default.Timeout };
        }
    }
}
