/*
 * Builds a module's variables, one VariableGroup per parameter group of the device description,
 * each keyed by parameter Id. Lookups by Id, ParameterId or address scan all groups and return the
 * first match, or null.
 */
using System.Collections.Generic;
using System.Linq;
using Garrovel.ConfigData;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// The variables of one module, in the groups of the device description.
    /// </summary>
    public class VariableManager
    {
        public VariableManager(DeviceInfo deviceInfo)
        {
            foreach (var group in deviceInfo.ParameterGroups)
            {
                var variableGroup = new VariableGroup(group);
                // A parameter whose group id matches no group gets no variable. Within a group,
                // OrderBy sets the order in which the variables are added.
                foreach (var parameter in deviceInfo.Parameters.Where(p => p.ParameterGroupId == group.Id).OrderBy(p => p.OrderBy))
                {
                    // A repeated parameter id replaces the earlier variable instead of throwing.
                    variableGroup.CollectionById[parameter.Id] = new Variable(parameter);
                }
                this.Collection[group.Id] = variableGroup;
            }
        }

        public IDictionary<string, VariableGroup> Collection { get; } = new Dictionary<string, VariableGroup>();
        public int VariableCount => this.Collection.Values.Sum(g => g.CollectionById.Count);
        public IEnumerable<Variable> Variables => this.Collection.Values.SelectMany(g => g.CollectionById.Values);

        public VariableGroup GetVariableGroup(string groupId)
        {
            return groupId != null && this.Collection.TryGetValue(groupId, out var group) ? group : null;
        }

        public Variable GetVariableById(string id) => this.Variables.FirstOrDefault(v => v.Parameter.Id == id);

        public Variable GetVariableByParameterId(string parameterId) => this.Variables.FirstOrDefault(v => v.Parameter.ParameterId == parameterId);

        public Variable GetVariableByAddress(uint address) => this.Variables.FirstOrDefault(v => v.Address == address);
    }

    public class VariableGroup
    {
        public VariableGroup(ParameterGroup parameterGroup)
        {
            this.ParameterGroup = parameterGroup;
        }

        public ParameterGroup ParameterGroup { get; }
        public IDictionary<string, Variable> CollectionById { get; private set; } = new Dictionary<string, Variable>();

        /// <summary>
        /// Puts the variables right after the parameter with this id, in their order.
        /// </summary>
        public void InsertVariables(string parameterId, List<Variable> variables)
        {
            // The variables are taken out first, by reference, so ones already in the group move
            // instead of appearing twice.
            var list = this.CollectionById.Values.Where(v => !variables.Contains(v)).ToList();
            var index = list.FindIndex(v => v.Parameter.Id == parameterId) + 1;
            // FindIndex returns -1 for an unknown id, which becomes 0 here and means append. With
            // A, B, C, inserting X after B gives A, B, X, C, and after a missing id gives A, B, C,
            // X.
            list.InsertRange(index == 0 ? list.Count : index, variables);
            // Two different variables with the same Id make this throw. Code that holds the old
            // dictionary keeps the old order.
            this.CollectionById = list.ToDictionary(v => v.Parameter.Id);
        }

        public void RemoveVariable(List<Variable> variables)
        {
            variables.ForEach(v => this.CollectionById.Remove(v.Parameter.Id));
        }
    }
}
