/*
 * Kinds of module event, carried in ModuleEventBase.Type.
 */
namespace Garrovel.UILibrary
{
    public enum EventType
    {
        Require,
        Request,
        Notice,
        ModuleLoadTrend
    }
}
