namespace Garrovel.OscAnalyzerWrpper
{
    // The settings view model imports Garrovel.OscAnalyzerWrpper but uses none of its members;
    // this only makes the namespace exist.
    internal static class OscAnalyzerWrpperNamespace
    {
    }
}
