using Garrovel.ProjectData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The opened project and the agents that work on its modules.
    /// </summary>
    public interface IProjectAgent
    {
        Project Project { get; }
        IModuleAgent ModuleAgent { get; }
        IBlackBoxAgent BlackBoxAgent { get; }
        IContinuousOscAgent ContinuousOscAgent { get; }
        ITriggerAgent TriggerOscAgent { get; }
        IVarManagerAgent VarManagerAgent { get; }
        ICustomVarGroupManagerAgent CustomVarGroupManagerAgent { get; }
    }
}
