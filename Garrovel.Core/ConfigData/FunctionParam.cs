namespace Garrovel.ConfigData
{
    /// <summary>
    /// A function variable of the device description: a register the program reads or writes by id.
    /// </summary>
    public class FunctionParam
    {
        public string Id { get; set; }
        public uint Address { get; set; }
        public DataType DataType { get; set; }
    }
}
