namespace Garrovel.ConfigData
{
    /// <summary>
    /// Data type of a drive register, a parameter, a function variable or an oscilloscope channel.
    /// </summary>
    public enum DataType
    {
        Int16,
        UInt16,
        Int32,
        UInt32,
        Float,
        Switch,
        DIGITAL,
        String,
        LString,
        HOST_STRING,
    }
}
