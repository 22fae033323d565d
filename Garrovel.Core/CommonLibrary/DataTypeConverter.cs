using System.Linq;
using Garrovel.ConfigData;

namespace Garrovel.CommonLibrary
{
    public static class DataTypeConverter
    {
        /// <summary>
        /// How many 16-bit registers a value of the type takes.
        /// </summary>
        public static int GetRegisterCount(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Int32:
                case DataType.UInt32:
                case DataType.Float:
                    return 2;
                case DataType.String:
                case DataType.HOST_STRING:
                    return 16;
                case DataType.LString:
                    return 64;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// A string's registers: two characters a register, the text padded with '\0' to the
        /// type's register count.
        /// </summary>
        public static int[] StringToRegisters(string text, DataType dataType)
        {
            var count = GetRegisterCount(dataType);
            var padded = (text ?? string.Empty).PadRight(count * 2, '\0');
            return Enumerable.Range(0, count).Select(i => padded[2 * i] | padded[2 * i + 1] << 16).ToArray();
        }

        /// <summary>
        /// 1 for a signed type, 0 for an unsigned one.
        /// </summary>
        public static int GetSign(DataType dataType)
        {
            return dataType == DataType.Int16 || dataType == DataType.Int32 || dataType == DataType.Float ? 1 : 0;
        }

        public static int GetBitLength(DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Int32:
                case DataType.UInt32:
                case DataType.Float:
                    return 32;
                case DataType.Switch:
                case DataType.DIGITAL:
                    return 1;
                default:
                    return 16;
            }
        }
    }
}
