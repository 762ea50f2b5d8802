/*
 * Builds remote endpoints from a range model and the request multicast address.
 */
using System.Collections.Generic;
using System.Net;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface IRemoteEndPointCollectionCreator
    {
        IEnumerable<IPEndPoint> Create(IRangeModel range, IPAddress reqMulticastAddr);
    }
}
