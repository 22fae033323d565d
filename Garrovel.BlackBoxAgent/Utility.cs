/*
 * Helpers for the agent: word packing used to decode frame bytes, and builders that turn a
 * function-variable id into a write request (address and value) or a read request (address and
 * register count). Both builders return null for a missing module, manager or variable.
 */
using Garrovel.ConfigData;
using Garrovel.ProjectData;

namespace Garrovel.BlackBoxAgent
{
    static class Utility
    {
        /// <summary>
        /// a is the low byte and b the high byte, so 0x34 and 0x12 give 0x1234; only the low 16
        /// bits survive the cast.
        /// </summary>
        public static ushort MAKEWORD(ushort a, ushort b)
        {
            return (ushort)(a | (b << 8));
        }

        /// <summary>
        /// value2 becomes the upper 16 bits, so 0x1234 and 0xABCD give 0xABCD1234.
        /// </summary>
        public static int MAKELONG(int value1, int value2)
        {
            return value1 | (value2 << 16);
        }

        public static ParamData GetParamData(Module module, string id, double value)
        {
            if (module == null || module.FunctionVariableManager == null) return null;

            var variable = module.FunctionVariableManager.GetFunctionVariableById(id);
            if (variable == null) return null;

            return new ParamData()
            {
                Address = variable.Address,
                Value = value,
            };
        }

        public static ReadParamData GetReadParamData(Module module, string id)
        {
            if (module == null || module.FunctionVariableManager == null) return null;

            var variable = module.FunctionVariableManager.GetFunctionVariableById(id);
            if (variable == null) return null;

            var dataType = variable.FunctionParam.DataType;

            return new ReadParamData()
            {
                Address = variable.Address,
                Quantity = Garrovel.CommonLibrary.DataTypeConverter.GetRegisterCount(dataType)
            };
        }
    }
}
