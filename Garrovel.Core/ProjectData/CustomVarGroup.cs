/*
 * Keeps user-made groups of parameter ids, each id at most once in a group, and keeps the groups
 * in a dictionary sorted by key. The ids are plain strings, and nothing here checks them against
 * any module's variables.
 */
using System.Collections.Generic;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// A group of parameters the user put together, by variable id.
    /// </summary>
    public class CustomVarGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<string> VarIdCollection { get; set; } = new List<string>();

        public void AddCustomVar(string varId)
        {
            // Adding an id that is already present does nothing, so a remove always takes out the
            // one copy.
            if (!this.FindCustomVar(varId)) this.VarIdCollection.Add(varId);
        }

        public void RemoveCustomVar(string varId) => this.VarIdCollection.Remove(varId);

        public bool FindCustomVar(string varId) => this.VarIdCollection.Contains(varId);
    }

    public class CustomVarGroupManager
    {
        public SortedDictionary<string, CustomVarGroup> Collection { get; } = new SortedDictionary<string, CustomVarGroup>();

        public void ClearAll() => this.Collection.Clear();
    }
}
