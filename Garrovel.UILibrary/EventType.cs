namespace Garrovel.UILibrary
{
    public enum EventType
    {
        Require,
        Request,
        Info,
        Notice,
        ModuleLoadTrend
    }
}
