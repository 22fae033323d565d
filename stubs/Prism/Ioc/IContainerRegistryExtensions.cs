// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
namespace Prism.Ioc
{
    /// <summary>
    /// Generic registration forms over IContainerRegistry.
    /// </summary>
    public static class IContainerRegistryExtensions
    {
        /// <summary>Registers T to itself, built anew on every resolve.</summary>
        public static IContainerRegistry Register<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.Register(typeof(T), typeof(T));
        }

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry)
            where TTo : TFrom
        {
            return containerRegistry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry, string name)
            where TTo : TFrom
        {
            return containerRegistry.Register(typeof(TFrom), typeof(TTo), name);
        }

        /// <summary>Registers T to itself as a single shared instance.</summary>
        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry containerRegistry)
        {
            return containerRegistry.RegisterSingleton(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry)
            where TTo : TFrom
        {
            return containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry,
            string name)
            where TTo : TFrom
        {
            return containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo), name);
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry containerRegistry, T instance)
        {
            return containerRegistry.RegisterInstance(typeof(T), instance);
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry containerRegistry, T instance,
            string name)
        {
            return containerRegistry.RegisterInstance(typeof(T), instance, name);
        }
    }
}
