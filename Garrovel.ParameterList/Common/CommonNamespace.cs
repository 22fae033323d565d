namespace Garrovel.ParameterList.Common
{
    // The compare view model imports this namespace but uses none of its members (its
    // ExcelHelper is the one in Garrovel.CommonLibrary); this only makes the namespace exist.
    internal static class CommonNamespace
    {
    }
}
