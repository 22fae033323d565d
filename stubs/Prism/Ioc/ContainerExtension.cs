// Stand-in for Prism (Prism.Core/Prism.Wpf is not served here), written from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using Prism.Events;

namespace Prism.Ioc
{
    /// <summary>
    /// A small working container, in place of the DryIoc/Unity container that Prism wraps.
    /// <list type="bullet">
    /// <item>Registrations are kept by (type, name); a null or empty name is the default one.
    /// A later registration of the same key replaces the earlier one.</item>
    /// <item>Resolve returns the registered instance, the singleton (built on first resolve), or a
    /// new object of the registered type. Without a registration, a concrete class is built
    /// anyway when no name is asked for; anything else throws InvalidOperationException.</item>
    /// <item>Building picks the public constructor with the most parameters and resolves each
    /// parameter from the container; a parameter that cannot be resolved takes its default value
    /// if it has one.</item>
    /// <item>IContainerExtension, IContainerProvider and IContainerRegistry resolve to the
    /// container itself; IEventAggregator resolves to one EventAggregator made here.</item>
    /// </list>
    /// </summary>
    public class ContainerExtension : IContainerExtension
    {
        private sealed class Registration
        {
            public Type To;
            public bool IsSingleton;
            public bool HasInstance;
            public object Instance;
        }

        [ThreadStatic]
        private static HashSet<Type> t_typesBeingBuilt;

        private readonly object _gate = new object();
        private readonly object _singletonGate = new object();
        private readonly Dictionary<Tuple<Type, string>, Registration> _registrations =
            new Dictionary<Tuple<Type, string>, Registration>();

        public ContainerExtension()
        {
            RegisterInstance(typeof(IContainerExtension), this);
            RegisterInstance(typeof(IContainerProvider), this);
            RegisterInstance(typeof(IContainerRegistry), this);
            RegisterInstance(typeof(IEventAggregator), new EventAggregator());
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            return Register(from, to, null);
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            CheckMapping(from, to);
            Registration registration = new Registration();
            registration.To = to;
            Store(from, name, registration);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            return RegisterSingleton(from, to, null);
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to, string name)
        {
            CheckMapping(from, to);
            Registration registration = new Registration();
            registration.To = to;
            registration.IsSingleton = true;
            Store(from, name, registration);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            return RegisterInstance(type, instance, null);
        }

        public IContainerRegistry RegisterInstance(Type type, object instance, string name)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (instance != null && !type.IsInstanceOfType(instance))
            {
                throw new ArgumentException(
                    "The instance (" + instance.GetType().FullName + ") is not a " + type.FullName + ".",
                    nameof(instance));
            }

            Registration registration = new Registration();
            registration.To = instance != null ? instance.GetType() : type;
            registration.HasInstance = true;
            registration.Instance = instance;
            Store(type, name, registration);
            return this;
        }

        public bool IsRegistered(Type type)
        {
            return IsRegistered(type, null);
        }

        public bool IsRegistered(Type type, string name)
        {
            return Find(type, name) != null;
        }

        public object Resolve(Type type)
        {
            return Resolve(type, null);
        }

        public object Resolve(Type type, string name)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            Registration registration = Find(type, name);
            if (registration == null)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    throw new InvalidOperationException(
                        "Nothing is registered for " + type.FullName + " with the name \"" + name + "\".");
                }
                if (!IsBuildable(type))
                {
                    throw new InvalidOperationException(
                        "Nothing is registered for " + type.FullName + ", and it is not a concrete class.");
                }
                return Build(type);
            }

            if (registration.HasInstance)
            {
                return registration.Instance;
            }
            if (!registration.IsSingleton)
            {
                return Build(registration.To);
            }

            lock (_singletonGate)
            {
                if (!registration.HasInstance)
                {
                    registration.Instance = Build(registration.To);
                    registration.HasInstance = true;
                }
                return registration.Instance;
            }
        }

        private static void CheckMapping(Type from, Type to)
        {
            if (from == null)
            {
                throw new ArgumentNullException(nameof(from));
            }
            if (to == null)
            {
                throw new ArgumentNullException(nameof(to));
            }
            if (!from.IsAssignableFrom(to))
            {
                throw new ArgumentException(to.FullName + " is not a " + from.FullName + ".", nameof(to));
            }
            if (!IsBuildable(to))
            {
                throw new ArgumentException(to.FullName + " is not a concrete class.", nameof(to));
            }
        }

        private static bool IsBuildable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters
                && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static Tuple<Type, string> Key(Type type, string name)
        {
            return Tuple.Create(type, name ?? string.Empty);
        }

        private void Store(Type type, string name, Registration registration)
        {
            lock (_gate)
            {
                _registrations[Key(type, name)] = registration;
            }
        }

        private Registration Find(Type type, string name)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            lock (_gate)
            {
                Registration registration;
                _registrations.TryGetValue(Key(type, name), out registration);
                return registration;
            }
        }

        private object Build(Type type)
        {
            if (t_typesBeingBuilt == null)
            {
                t_typesBeingBuilt = new HashSet<Type>();
            }
            if (!t_typesBeingBuilt.Add(type))
            {
                throw new InvalidOperationException(
                    "Circular dependency: building " + type.FullName + " needs " + type.FullName + " again.");
            }

            try
            {
                ConstructorInfo constructor = null;
                foreach (ConstructorInfo candidate in type.GetConstructors())
                {
                    if (constructor == null
                        || candidate.GetParameters().Length > constructor.GetParameters().Length)
                    {
                        constructor = candidate;
                    }
                }
                if (constructor == null)
                {
                    throw new InvalidOperationException(type.FullName + " has no public constructor.");
                }

                ParameterInfo[] parameters = constructor.GetParameters();
                object[] arguments = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    arguments[i] = ResolveParameter(type, parameters[i]);
                }

                return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
            }
            finally
            {
                t_typesBeingBuilt.Remove(type);
            }
        }

        private object ResolveParameter(Type owner, ParameterInfo parameter)
        {
            Type type = parameter.ParameterType;
            if (IsRegistered(type) || IsBuildable(type))
            {
                return Resolve(type);
            }
            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            throw new InvalidOperationException(
                "Cannot resolve parameter \"" + parameter.Name + "\" (" + type.FullName + ") of "
                + owner.FullName + ": nothing is registered for it.");
        }
    }
}
