/*
 * Finds project modules by guid, lists them, and maps an electronic tag plus slave id to a guid.
 */
using System.Collections.Generic;
using Garrovel.ProjectData;

namespace Garrovel.ProjectInterface
{
    public interface IModuleAgent
    {
        Module GetModule(string moduleGuid);
        IEnumerable<Module> GetModules();
        string FindModuleGuid(string electronicTag, int slaveId);
    }
}
