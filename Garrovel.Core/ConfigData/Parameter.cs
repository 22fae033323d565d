namespace Garrovel.ConfigData
{
    /// <summary>
    /// A parameter of the device description. Minimum, Maximum and DefaultValue are raw register
    /// values; Precision is the number of decimals the raw value is shown with.
    /// </summary>
    public class Parameter
    {
        public string Id { get; set; }
        public string ParameterId { get; set; }
        public string Name { get; set; }
        public string GroupOrderNum { get; set; }
        public string ParameterGroupId { get; set; }
        public string ParentParameterId { get; set; }
        public int OrderBy { get; set; }
        public bool IsHide { get; set; }
        public uint Address { get; set; }
        public ModifiedType ModifiedType { get; set; }
        public ShowType ShowType { get; set; }
        public ParameterType ParameterType { get; set; }
        public DataType DataType { get; set; }
        public PrivilegeType PrivilegeType { get; set; }
        public StoreType StoreType { get; set; }
        public string Unit { get; set; }
        public string Minimum { get; set; }
        public string Maximum { get; set; }
        public string DefaultValue { get; set; }
        public int Precision { get; set; }
        public string EditType { get; set; }
        /// <summary>
        /// The choices of a Selection parameter: "0:Off;1:On".
        /// </summary>
        public string Option { get; set; }
        public string EditOption { get; set; }
    }

    public class ParameterGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public enum ModifiedType
    {
        UpdateAndSave,
        OnlyUpdate,
        OnlySave,
        NoUpdateAndSave,
        WriteOnly,
        PassWord,
        OperationAction,
        Normal,
        Upload,
        Projected,
        Modified,
        NotLink,
        PositionRW,
        SpeedRW,
        TorqueRW,
        PositionSpeedTorqueRW,
        RO,
    }

    /// <summary>
    /// How a value is shown: a number with the parameter's decimals, hexadecimal, one of the
    /// parameter's options, or hidden as a password.
    /// </summary>
    public enum ShowType
    {
        Number,
        Hex,
        Selection,
        Password,
    }

    public enum ParameterType
    {
        Normal,
        Data,
        BitValue,
        Faults,
    }

    public enum StoreType
    {
        Ram,
        Flash,
    }
}
