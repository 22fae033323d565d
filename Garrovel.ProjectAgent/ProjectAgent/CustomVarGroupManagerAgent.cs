/*
 * Holds one custom-group manager per module guid, loads them from the module directory at
 * construction and writes them back on Save. Each subdirectory name is taken as a module guid, and
 * each JSON file in it as a group stored under the group's Id. All lookups go through
 * GetCustomVarGroupManager, which creates an empty manager for a guid it has not seen yet.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Garrovel.ProjectData;
using Garrovel.ProjectInterface;

namespace Garrovel.ProjectAgent
{
    /// <summary>
    /// Keeps each module's custom groups; a group is saved as &lt;module dir&gt;/&lt;module guid&gt;/&lt;group name&gt;.json.
    /// </summary>
    public class CustomVarGroupManagerAgent : ICustomVarGroupManagerAgent
    {
        private readonly ConcurrentDictionary<string, CustomVarGroupManager> _managers = new ConcurrentDictionary<string, CustomVarGroupManager>();

        public CustomVarGroupManagerAgent(string moduleDir)
        {
            foreach (var dir in Directory.GetDirectories(moduleDir))
            {
                var manager = GetCustomVarGroupManager(Path.GetFileName(dir));
                foreach (var file in Directory.GetFiles(dir, "*.json"))
                {
                    var group = JsonSerializer.Deserialize<CustomVarGroup>(File.ReadAllText(file));
                    // A later file with the same Id replaces an earlier one.
                    manager.Collection[group.Id] = group;
                }
            }
        }

        public CustomVarGroupManager GetCustomVarGroupManager(string moduleGuid)
        {
            // Any lookup, even a read, registers an empty manager, so Save then creates that
            // module's directory too.
            return _managers.GetOrAdd(moduleGuid, _ => new CustomVarGroupManager());
        }

        public IDictionary<string, CustomVarGroup> GetCollection(string moduleGuid) => GetCustomVarGroupManager(moduleGuid).Collection;

        public CustomVarGroup GetCustomVarGroup(string moduleGuid, string id)
        {
            return id != null && GetCollection(moduleGuid).TryGetValue(id, out var group) ? group : null;
        }

        public void AddCustomVarGroup(string moduleGuid, CustomVarGroup customVarGroup)
        {
            GetCollection(moduleGuid)[customVarGroup.Id] = customVarGroup;
        }

        /// <summary>
        /// Removes the group from memory only; its file stays until Save or
        /// DeleteCustomVarGroupProjectFile.
        /// </summary>
        public void RemoveCustomVarGroup(string moduleGuid, string id) => GetCollection(moduleGuid).Remove(id);

        public void DeleteCustomVarGroupProjectFile(string moduleDir, string moduleGuid, string name)
        {
            File.Delete(Path.Combine(moduleDir, moduleGuid, name + ".json"));
        }

        /// <summary>
        /// Writes every module's groups and removes the files of groups that are gone.
        /// </summary>
        public void Save(string moduleDir)
        {
            foreach (var pair in _managers)
            {
                // CreateDirectory also returns the directory when it already exists, so each saved
                // module's directory is there before any files are listed.
                var dir = Directory.CreateDirectory(Path.Combine(moduleDir, pair.Key)).FullName;
                var names = pair.Value.Collection.Values.Select(g => g.Name + ".json").ToList();
                // Files are matched by group name: groups A and B keep A.json and B.json and
                // delete a leftover C.json.
                foreach (var file in Directory.GetFiles(dir, "*.json").Where(f => !names.Contains(Path.GetFileName(f)))) File.Delete(file);
                // Two groups with the same name share one file, and the last one written wins.
                foreach (var group in pair.Value.Collection.Values) File.WriteAllText(Path.Combine(dir, group.Name + ".json"), JsonSerializer.Serialize(group));
            }
        }
    }
}
