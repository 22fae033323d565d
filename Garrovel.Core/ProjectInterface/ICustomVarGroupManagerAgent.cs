using System.Collections.Generic;
using Garrovel.ProjectData;

namespace Garrovel.ProjectInterface
{
    /// <summary>
    /// The custom parameter groups of each module, saved as one file a group in the project's
    /// module directory.
    /// </summary>
    public interface ICustomVarGroupManagerAgent
    {
        CustomVarGroupManager GetCustomVarGroupManager(string moduleGuid);
        IDictionary<string, CustomVarGroup> GetCollection(string moduleGuid);
        CustomVarGroup GetCustomVarGroup(string moduleGuid, string id);
        void AddCustomVarGroup(string moduleGuid, CustomVarGroup customVarGroup);
        void RemoveCustomVarGroup(string moduleGuid, string id);
        void DeleteCustomVarGroupProjectFile(string moduleDir, string moduleGuid, string name);
        void Save(string moduleDir);
    }
}
