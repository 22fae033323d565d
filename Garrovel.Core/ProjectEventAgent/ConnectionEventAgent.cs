/*
 * Forwards each module connect and disconnect call to every registered IConnectionEvent listener
 * through Notify, so a producer holding the agent calls one object and reaches them all.
 */
using System;

namespace Garrovel.ProjectEventAgent
{
    /// <summary>
    /// Listens to a module's drive connecting and disconnecting.
    /// </summary>
    public interface IConnectionEvent
    {
        void OnConnected(string moduleGuid);
        void OnDisconnected(string moduleGuid, EventArgs e);
    }

    public class ConnectionEventAgent : EventAgentBase<IConnectionEvent>, IConnectionEvent
    {
        public void OnConnected(string moduleGuid) => Notify(l => l.OnConnected(moduleGuid));
        public void OnDisconnected(string moduleGuid, EventArgs e) => Notify(l => l.OnDisconnected(moduleGuid, e));
    }
}
