/*
 * Wraps each function variable of the device description in a FunctionVariable that keeps its last
 * Value, and finds the wrapper by id. The address is always read from the wrapped FunctionParam.
 */
using System.Collections.Generic;
using System.Linq;
using Garrovel.ConfigData;

namespace Garrovel.ProjectData
{
    public class FunctionVariable
    {
        public FunctionVariable(FunctionParam functionParam)
        {
            this.FunctionParam = functionParam;
        }

        public FunctionParam FunctionParam { get; }
        public uint Address => this.FunctionParam.Address;
        public double Value { get; set; }
    }

    /// <summary>
    /// The function variables of one module, by id.
    /// </summary>
    public class FunctionVariableManager
    {
        private readonly IDictionary<string, FunctionVariable> _collection;

        public FunctionVariableManager(IEnumerable<FunctionParam> functionParams)
        {
            // ToDictionary throws when two entries share an id or when an id is null.
            _collection = functionParams.ToDictionary(p => p.Id, p => new FunctionVariable(p));
        }

        public FunctionVariable GetFunctionVariableById(string id)
        {
            // A null or unknown id gives null.
            return id != null && _collection.TryGetValue(id, out var variable) ? variable : null;
        }
    }
}
