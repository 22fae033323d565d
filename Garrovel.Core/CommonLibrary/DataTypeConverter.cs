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
