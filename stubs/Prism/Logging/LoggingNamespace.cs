// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Logging
{
    /// <summary>
    /// The callers import Prism.Logging but use none of its members; this marker only makes the
    /// namespace exist.
    /// </summary>
    internal static class LoggingNamespace
    {
    }
}
