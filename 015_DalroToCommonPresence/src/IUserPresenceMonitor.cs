/*
 * Contract for a presence source: observers can be registered, current presences queried, liveness
 * checked and the source stopped.
 */
using System.Collections.Generic;

namespace DalroTo.Common.Presence
{
    public interface IUserPresenceMonitor
    {
        bool IsAlive { get; }

        void Register(params IUserPresenceObserver[] observers);

        IEnumerable<IUserPresence> GetPresence();

        void Stop();
    }
}
