/*
 * Looks modules up in the list it is handed, by guid or by electronic tag and slave id. Each
 * lookup returns the first match, or null when none matches. The constructor keeps the list
 * reference it is given.
 */
using System.Collections.Generic;
using System.Linq;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.ProjectAgent
{
    /// <summary>
    /// The modules of the opened project, by guid.
    /// </summary>
    public class ModuleAgent : IModuleAgent
    {
        private readonly IList<Module> _modules;

        public ModuleAgent(IList<Module> modules)
        {
            _modules = modules;
        }

        public Module GetModule(string moduleGuid)
        {
            return _modules.FirstOrDefault(m => m.Guid == moduleGuid);
        }

        public IEnumerable<Module> GetModules() => _modules;

        public string FindModuleGuid(string electronicTag, int slaveId)
        {
            return _modules.FirstOrDefault(m => m.ElectronicTag == electronicTag && m.SlaveId == slaveId)?.Guid;
        }
    }
}
