namespace Garrovel.ParamRefreshAgent
{
    // A page imports Garrovel.ParamRefreshAgent but uses none of its members; this only makes the
    // namespace exist.
    internal static class ParamRefreshAgentNamespace
    {
    }
}
