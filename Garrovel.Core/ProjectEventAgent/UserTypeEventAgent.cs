/*
 * Passes a module's user type change to every registered IUserTypeEvent listener; the agent is
 * itself such a listener, so one call reaches them all.
 */
using Garrovel.ConfigData;

namespace Garrovel.ProjectEventAgent
{
    /// <summary>
    /// Listens to a module's user type changing.
    /// </summary>
    public interface IUserTypeEvent
    {
        void OnUserTypeChanged(string moduleGuid, UserType userType);
    }

    public class UserTypeEventAgent : EventAgentBase<IUserTypeEvent>, IUserTypeEvent
    {
        public void OnUserTypeChanged(string moduleGuid, UserType userType) => Notify(l => l.OnUserTypeChanged(moduleGuid, userType));
    }
}
