/*
 * Defines a device record with its physical id, address, netmask and gateway as strings, and a
 * manager that runs discover, configure and identify operations over remote and local IP
 * endpoints. Results come through the StatusChanged, ResultReceived and ErrorOccured events, not
 * return values, because each operation's Task carries no result. Timeout and the request
 * multicast address are settable properties, and CancelAsync is the cancellation entry point.
 */
namespace DalroTo.MibeZa.Finder.Discovery.Manager;

using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using DalroTo.MibeZa.Finder.Discovery.Backend;


public interface IDeviceItemModel {
    public string Physical { get; }
    public string Address { get; }
    public string Netmask { get; }
    public string Gateway { get; }
}

interface IDiscoveryManager {
    public int Timeout { get; set; }
    public IPAddress MulticastAdrReq { get; set; }

    public event EventHandler<DiscoveryManagerStatus> StatusChanged;
    public event EventHandler<DiscoveryManagerResult> ResultReceived;
    public event EventHandler<Exception> ErrorOccured;

    public Task DiscoverAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints);
    public Task ConfigureAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints,
        IEnumerable<IDeviceItemModel> devices);
    /// <summary>
    /// Identify picks one device by its physical string instead of taking a device list.
    /// </summary>
    public Task IdentifyAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints, string physical);
    public Task CancelAsync();
}
