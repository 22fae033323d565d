namespace Garrovel.UILibrary
{
    /// <summary>
    /// One row of a parameter compare: a parameter on the first and the second side, matched by address.
    /// </summary>
    public class ParameterCompareModel
    {
        public uint Address { get; set; }
        public string ParameterCode1 { get; set; }
        public string ParameterName1 { get; set; }
        public string ParameterCode2 { get; set; }
        public string ParameterName2 { get; set; }
        public string Unit { get; set; }
        public string Minimum { get; set; }
        public string Maximum { get; set; }
        public string DefaultValue { get; set; }
        public string EditType { get; set; }
        public int Precision { get; set; }
        public string Option { get; set; }
        public string EditOption { get; set; }
        public string CompareValue1 { get; set; }
        public string CompareValue2 { get; set; }

        public ParameterCompareModel Clone()
        {
            return (ParameterCompareModel)this.MemberwiseClone();
        }
    }
}
