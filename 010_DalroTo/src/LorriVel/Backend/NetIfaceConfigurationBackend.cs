/*
 * JSON backend for the interface configuration wrapper. It is stored in Interfaces.json, relative
 * to the working directory, and has a one-slot semaphore per instance.
 */
using DalroTo.LorriVel.Model;
using System.Threading;
using DalroTo.BriteLio.Config.Data.Backend;

namespace DalroTo.LorriVel.Backend
{
    public class NetIfaceConfigurationBackend : JsonDataBackendBase<NetIfaceConfigurationWrapper>
    {
        protected override SemaphoreSlim Semaphore { get; } = new SemaphoreSlim(1);

        public override string Path { get; set; } = "Interfaces.json";
    }
}
