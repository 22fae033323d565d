// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using Prism.Ioc;

namespace Prism.Modularity
{
    /// <summary>
    /// A plug-in module: it registers its types, then is told that the container is ready.
    /// </summary>
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
