namespace DalroTo.LorriVel.Discovery.Manager
{
    /// <summary>
    /// One device's answer to a discover request, its fields as the device sent them (upper-cased,
    /// the physical address without separators).
    /// </summary>
    public class DiscoveryManagerResult
    {
        public DiscoveryManagerResult(string address, string netmask, string physical, string hostname, string gateway, bool isReadOnly, string version)
        {
            Address = address;
            Netmask = netmask;
            Physical = physical;
            Hostname = hostname;
            Gateway = gateway;
            IsReadOnly = isReadOnly;
            Version = version;
        }

        public string Address { get; }

        public string Netmask { get; }

        public string Physical { get; }

        public string Hostname { get; }

        public string Gateway { get; }

        public bool IsReadOnly { get; }

        public string Version { get; }
    }

    /// <summary>
    /// Raised when a run starts (working) and when it ends.
    /// </summary>
    public class DiscoveryManagerStatus
    {
        public DiscoveryManagerStatus(bool isWorking)
        {
            IsWorking = isWorking;
        }

        public bool IsWorking { get; }
    }
}
