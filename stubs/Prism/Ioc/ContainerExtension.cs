// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Events;

namespace Prism.Ioc
{
    /// <summary>
    /// A small working container, in place of the container Prism wraps. Registrations are kept
    /// by (type, name). Resolve builds the registered type, or an unregistered concrete class
    /// when no name is asked for, through its public constructor with the most parameters, each
    /// parameter resolved from the container. The container itself and one EventAggregator are
    /// registered from the start.
    /// </summary>
    public class ContainerExtension : IContainerExtension
    {
        private readonly Dictionary<(Type, string), Type> _registrations = new Dictionary<(Type, string), Type>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public ContainerExtension()
        {
            _instances[typeof(IContainerExtension)] = this;
            _instances[typeof(IContainerProvider)] = this;
            _instances[typeof(IContainerRegistry)] = this;
            _instances[typeof(IEventAggregator)] = new EventAggregator();
        }

        public IContainerRegistry Register(Type from, Type to) => Register(from, to, null);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            lock (_registrations) _registrations[(from, name ?? string.Empty)] = to;
            return this;
        }

        public bool IsRegistered(Type type)
        {
            lock (_registrations) return _instances.ContainsKey(type) || _registrations.ContainsKey((type, string.Empty));
        }

        public object Resolve(Type type) => Resolve(type, null);

        public object Resolve(Type type, string name)
        {
            if (string.IsNullOrEmpty(name) && _instances.TryGetValue(type, out var instance)) return instance;
            Type to;
            lock (_registrations)
            {
                if (!_registrations.TryGetValue((type, name ?? string.Empty), out to))
                {
                    if (!string.IsNullOrEmpty(name) || type.IsAbstract || type.IsInterface)
                        throw new InvalidOperationException($"Nothing is registered for {type.FullName} {name}.");
                    to = type;
                }
            }
            var constructor = to.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }
}
