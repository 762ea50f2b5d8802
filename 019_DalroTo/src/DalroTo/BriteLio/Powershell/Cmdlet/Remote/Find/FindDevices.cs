using System.Collections.Generic;
using System.Management.Automation;
using System.Net;
using System.Threading.Tasks;
using DalroTo.LorriVel.Discovery.Extensions;

namespace DalroTo.BriteLio.Powershell.Cmdlet.Remote.Find
{
    /// <summary>
    /// <para type="synopsis">
    /// Discover MibeZa devices in current network
    /// </para>
    /// <para type="description">
    /// Sends a 'MibeZa' discover message to all given network interfaces and waits for responses.
    /// </para>
    /// <para type="description">
    /// The objects returned by this cmdlet can be piped to MibeZaConfiguration, MibeZaMaintenance or Set-MibeZaDeviceAddress cmdlets.
    /// </para>
    /// </summary>
    [Cmdlet(
        VerbsCommon.Find,
        "MibeZaDevices")]
    public class FindDevices : DiscoverBase
    {
        /// <summary>
        /// Sends the discover requests and completes when the manager's discovery finishes; replies
        /// are written out by the base class event handler.
        /// </summary>
        protected override async Task ExecuteAsync(IEnumerable<IPEndPoint> remEndPoints, IEnumerable<IPEndPoint> locEndPoints)
        {
            await this.manager.DiscoverAsync(remEndPoints, locEndPoints).ConfigureAwait(false);
        }
    }
}
