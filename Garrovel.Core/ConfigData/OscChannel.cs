namespace Garrovel.ConfigData
{
    /// <summary>
    /// An oscilloscope channel of a drive model: the drive register it shows and how to show it.
    /// </summary>
    public class OscChannel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public uint Address { get; set; }
        public DataType DataType { get; set; }
        public double Maximum { get; set; }
        public double Minimum { get; set; }
        public int Precision { get; set; }
        public string Unit { get; set; }
        public bool TriggerVisible { get; set; }
        public PrivilegeType PrivilegeType { get; set; }
    }
}
