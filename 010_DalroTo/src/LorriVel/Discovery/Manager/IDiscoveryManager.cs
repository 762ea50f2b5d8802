/*
 * Contract for discovering, configuring and identifying devices over sets of remote and local
 * endpoints, with a settable timeout and request multicast address. Each operation returns a plain
 * Task, so status, results and errors reach callers only through the three events. CancelAsync
 * stops work in progress.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

using System.Net.Sockets;
using System.Threading;
using DalroTo.LorriVel.Discovery.Backend;
using DalroTo.LorriVel.Discovery.Backend.Command;

namespace DalroTo.LorriVel.Discovery.Manager
{
    /// <summary>
    /// Network settings of one device, as passed to ConfigureAsync.
    /// </summary>
    public interface IDeviceItemModel
    {
        string Physical { get; }
        string Address { get; }
        string Netmask { get; }
        string Gateway { get; }
    }

    public interface IDiscoveryManager
    {
        int Timeout { get; set; }
        IPAddress MulticastAdrReq { get; set; }

        event EventHandler<DiscoveryManagerStatus> StatusChanged;
        event EventHandler<DiscoveryManagerResult> ResultReceived;
        event EventHandler<Exception> ErrorOccured;

        Task DiscoverAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints);
        Task ConfigureAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints, IEnumerable<IDeviceItemModel> devices);
        Task IdentifyAsync(IEnumerable<IPEndPoint> remoteEndPoints, IEnumerable<IPEndPoint> localEndPoints, string physical);
        Task CancelAsync();
    }
}
