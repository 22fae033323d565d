// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Events
{
    /// <summary>
    /// Hands out one shared event object per event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
