/*
 * Sends one device's temporary network settings, given as MAC address, IP address, netmask and
 * gateway, to remote endpoints. ExecuteAsync builds a DeviceItemModel from the four mandatory
 * parameters and validates it. It then passes a one-item sequence to manager.ConfigureAsync
 * together with the remote and local endpoints it received.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Management.Automation;
using System.Net;
using System.Threading.Tasks;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Find
{
    [Cmdlet(VerbsCommon.Set, "MibeZaTemporaryNetworkConfig")]
    public class SetTempNetworkConfig : DiscoverBase
    {
        [Parameter(Mandatory = true, Position = 1, ValueFromPipeline = false)]
        public string MacAddress { get; set; }

        [Parameter(Mandatory = true, Position = 2, ValueFromPipeline = false)]
        public string IpAddress { get; set; }

        [Parameter(Mandatory = true, Position = 3, ValueFromPipeline = false)]
        public string Netmask { get; set; }

        [Parameter(Mandatory = true, Position = 4, ValueFromPipeline = false)]
        public string Gateway { get; set; }

        protected override async Task ExecuteAsync(IEnumerable<IPEndPoint> remEndPoints,
            IEnumerable<IPEndPoint> locEndPoints)
        {
            var dev = new DeviceItemModel(MacAddress, IpAddress,  Netmask,  Gateway);
            // With validateAllProperties set to true, every annotated property is checked. The
            // first failure throws a ValidationException, so invalid input never reaches
            // ConfigureAsync.
            Validator.ValidateObject(dev, new ValidationContext(dev), true);
            await manager.ConfigureAsync(remEndPoints, locEndPoints, Enumerable.Repeat(dev, 1));
        }
    }
}
