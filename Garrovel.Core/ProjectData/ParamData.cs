namespace Garrovel.ProjectData
{
    /// <summary>
    /// A value written to, or read back from, one register of the drive.
    /// </summary>
    public class ParamData
    {
        public uint Address { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// A read request: Quantity registers from Address on.
    /// </summary>
    public class ReadParamData
    {
        public uint Address { get; set; }
        public int Quantity { get; set; }
    }
}
