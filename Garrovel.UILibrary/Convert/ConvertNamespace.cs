namespace Garrovel.UILibrary.Convert
{
    // Pages import Garrovel.UILibrary.Convert but use none of its members; this only makes the
    // namespace exist.
    internal static class ConvertNamespace
    {
    }
}
