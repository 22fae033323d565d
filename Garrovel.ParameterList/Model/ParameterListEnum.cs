namespace Garrovel.ParameterList.Model
{
    /// <summary>
    /// The root entries of the group tree. The manager compares FIGURE, DIF, Modify and ALL as
    /// numbers with group ids, so they are negative: no group id holds a minus sign.
    /// </summary>
    public enum ParameterListEnum
    {
        System = -1,
        Custom = -2,
        DifFactory = -3,
        Modify = -4,
        FIGURE = -5,
        DIF = -6,
        ALL = -7,
    }

    /// <summary>
    /// The sources of a compare; the names are the ids of the compare drop-downs.
    /// </summary>
    public enum CompareTypeEnum
    {
        CurrentFactory,
        CurrentValue,
        ParameterFile,
    }
}
