/*
 * Holds the agents of one opened project. ProjectAgentContainer.OpenProject fills its settable
 * properties, and callers reach each agent through it.
 */
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.ProjectAgent
{
    public class ProjectAgentImpl : IProjectAgent
    {
        public Project Project { get; set; }
        public IModuleAgent ModuleAgent { get; set; }
        public IBlackBoxAgent BlackBoxAgent { get; set; }
        public IContinuousOscAgent ContinuousOscAgent { get; set; }
        public ITriggerAgent TriggerOscAgent { get; set; }
        public IVarManagerAgent VarManagerAgent { get; set; }
        public ICustomVarGroupManagerAgent CustomVarGroupManagerAgent { get; set; }
    }
}
