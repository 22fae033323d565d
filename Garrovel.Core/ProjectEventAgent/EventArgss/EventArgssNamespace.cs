namespace Garrovel.ProjectEventAgent.EventArgss
{
    // Pages import Garrovel.ProjectEventAgent.EventArgss but use none of its members; this only
    // makes the namespace exist.
    internal static class EventArgssNamespace
    {
    }
}
