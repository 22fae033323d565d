namespace Garrovel.ConfigData
{
    /// <summary>
    /// The user level of a module; a higher level sees more parameters and channels.
    /// </summary>
    public enum UserType
    {
        NORMAL,
        ADVANCED,
        ADMIN,
    }
}
