/*
 * Creates one agent of each kind when the class is first used and exposes it through a get-only
 * static property, so every registration and notification of a kind shares that instance.
 */
namespace Garrovel.ProjectEventAgent
{
    /// <summary>
    /// The program's event agents, one of each kind.
    /// </summary>
    public static class ProjectEventAgentContainer
    {
        public static BlackBoxEventAgent BlackBoxEventAgent { get; } = new BlackBoxEventAgent();
        public static ConnectionEventAgent ConnectionEventAgent { get; } = new ConnectionEventAgent();
        public static UserTypeEventAgent UserTypeEventAgent { get; } = new UserTypeEventAgent();
        public static TriggerDataEventAgent TriggerDataEventAgent { get; } = new TriggerDataEventAgent();
    }
}
