namespace Garrovel.GlobalizationData
{
    // Pages import Garrovel.GlobalizationData but use none of its members; this only makes the
    // namespace exist.
    internal static class GlobalizationDataNamespace
    {
    }
}
