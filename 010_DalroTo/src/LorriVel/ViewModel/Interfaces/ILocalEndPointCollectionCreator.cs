/*
 * Produces a collection of local IP endpoints when asked.
 */
using System.Collections.Generic;
using System.Net;

namespace DalroTo.LorriVel.ViewModel.Interfaces
{
    public interface ILocalEndPointCollectionCreator
    {
        IEnumerable<IPEndPoint> Create();
    }
}
