// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Resolution side of the container. The generic forms are extension methods in
    /// IContainerProviderExtensions.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }
}
