namespace Garrovel.EthercatCommunicationParam.ViewModels
{
    /// <summary>
    /// The source of one side of the parameter compare.
    /// </summary>
    public enum CompareTypeEnum
    {
        CurrentFactory,
        CurrentVaule,
        ParameterFile,
    }
}
