// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Ioc
{
    /// <summary>
    /// Generic resolution forms over IContainerProvider, e.g. container.Resolve&lt;TriggerOscControl&gt;()
    /// and container.Resolve&lt;WindowBase&gt;("ProgressWindow_List").
    /// </summary>
    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }

        public static T Resolve<T>(this IContainerProvider provider, string name)
        {
            return (T)provider.Resolve(typeof(T), name);
        }
    }
}
