// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Events
{
    /// <summary>
    /// Identifies one subscription to one event; hand it back to EventBase.Unsubscribe.
    /// Two tokens are equal only when they are the same object.
    /// </summary>
    public sealed class SubscriptionToken
    {
        internal SubscriptionToken()
        {
        }
    }
}
