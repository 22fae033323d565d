namespace Garrovel.ConfigData
{
    /// <summary>
    /// The lowest user level (UserType) that may see a parameter or a channel.
    /// </summary>
    public enum PrivilegeType
    {
        NORMAL,
        ADVANCED,
        ADMIN,
    }
}
