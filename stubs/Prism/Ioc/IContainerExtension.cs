// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Ioc
{
    /// <summary>
    /// A container that both registers and resolves; ContainerExtension is the implementation.
    /// </summary>
    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }
}
