namespace Garrovel.ProjectEventAgent
{
    /// <summary>
    /// The program's event agents, one of each kind.
    /// </summary>
    public static class ProjectEventAgentContainer
    {
        public static BlackBoxEventAgent BlackBoxEventAgent { get; } = new BlackBoxEventAgent();
    }
}
