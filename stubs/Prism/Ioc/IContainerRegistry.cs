// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Registration side of the container, by type and optionally by name; every resolve builds a
    /// new object of the registered type. The generic forms are in IContainerRegistryExtensions.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        bool IsRegistered(Type type);
    }
}
