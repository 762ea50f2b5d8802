using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DalroTo.LorriVel.Discovery.Backend
{
    public static class CommunicatorCreator
    {
        /// <summary>
        /// Creates one communicator per local end point. An end point whose socket cannot be
        /// created is dropped without notice.
        /// </summary>
        public static IEnumerable<ICommunicator> BuildCommunicators(IPAddress multicastAddress, IEnumerable<IPEndPoint> localEndPoints)
        {
            // The query is lazy, so each enumeration of the result creates new sockets.
            return localEndPoints
                .Select(localEndPoint =>
                {
                    try
                    {
                        return new DualCommunicator(localEndPoint, multicastAddress);
                    }
                    catch (Exception)
                    {
                    }
                    return null;
                })
                .Where(a => a != null);
        }
    }
}
