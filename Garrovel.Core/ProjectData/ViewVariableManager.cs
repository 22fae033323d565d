using System.Collections.Generic;
using System.Linq;
using Garrovel.ConfigData;

namespace Garrovel.ProjectData
{
    /// <summary>
    /// A parameter file read back: its drive model and its values, in the device description's
    /// groups.
    /// </summary>
    public class ViewVariableManager
    {
        public string ElectronicTag { get; set; }
        public IDictionary<string, ViewVariableGroup> Collection { get; } = new Dictionary<string, ViewVariableGroup>();
        public int VariableCount => this.Collection.Values.Sum(g => g.CollectionById.Count);
    }

    public class ViewVariableGroup
    {
        public IDictionary<string, ViewVariable> CollectionById { get; } = new Dictionary<string, ViewVariable>();
    }

    public class ViewVariable : Variable
    {
        public ViewVariable(Parameter parameter) : base(parameter)
        {
        }
    }
}
