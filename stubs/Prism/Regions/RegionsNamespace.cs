// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Regions
{
    /// <summary>
    /// The callers import Prism.Regions but use none of its members; this marker only makes the
    /// namespace exist.
    /// </summary>
    internal static class RegionsNamespace
    {
    }
}
