// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Events
{
    /// <summary>
    /// The thread a subscriber asks to be called on. This stand-in has no UI dispatcher: every
    /// option is accepted, and every subscriber is called synchronously on the publishing thread.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
