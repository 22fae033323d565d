// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;

namespace Prism.Ioc
{
    /// <summary>
    /// Registration side of the container, by type and optionally by name. The generic forms are
    /// extension methods in IContainerRegistryExtensions.
    /// </summary>
    public interface IContainerRegistry
    {
        /// <summary>Every resolve of (from, no name) builds a new <paramref name="to"/>.</summary>
        IContainerRegistry Register(Type from, Type to);

        /// <summary>Every resolve of (from, name) builds a new <paramref name="to"/>.</summary>
        IContainerRegistry Register(Type from, Type to, string name);

        /// <summary>The first resolve of (from, no name) builds a <paramref name="to"/>; later ones return it.</summary>
        IContainerRegistry RegisterSingleton(Type from, Type to);

        /// <summary>The first resolve of (from, name) builds a <paramref name="to"/>; later ones return it.</summary>
        IContainerRegistry RegisterSingleton(Type from, Type to, string name);

        /// <summary>Resolving (type, no name) returns this instance.</summary>
        IContainerRegistry RegisterInstance(Type type, object instance);

        /// <summary>Resolving (type, name) returns this instance.</summary>
        IContainerRegistry RegisterInstance(Type type, object instance, string name);

        bool IsRegistered(Type type);

        bool IsRegistered(Type type, string name);
    }
}
