// Stand-in for MvvmCross: the target-binding factory registry that Setup fills, default binding names and value combiners.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.Bindings.Target;

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactory
    {
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public class MvxTypeAndNamePair
    {
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }
        public string Name { get; }
    }

    public interface IMvxPluginTargetBindingFactory : IMvxTargetBindingFactory
    {
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }
    }

    public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
    }

    /// <summary>A factory for one (target type, binding name) pair.</summary>
    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string _targetFakePropertyName;
        private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

        public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            _targetFakePropertyName = targetFakePropertyName;
            _targetBindingCreator = targetBindingCreator;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes => new[] { new MvxTypeAndNamePair(typeof(TTarget), _targetFakePropertyName) };

        /// <summary>
        /// In MvvmCross, this factory logs an error for a target of the wrong type and ignores
        /// targetName. Here, a wrong type or a different name silently gives null, and the registry
        /// then falls back to reflection.
        /// </summary>
        public IMvxTargetBinding CreateBinding(object target, string targetName) =>
            target is TTarget typed && targetName == _targetFakePropertyName ? _targetBindingCreator(typed) : null;
    }

    /// <summary>
    /// Finds the factory registered for the binding name and the target's type (or its nearest
    /// base class or the interfaces that class adds); the latest registration for a pair wins. Without one, a public
    /// property of that name is bound by reflection, and an event of that name binds a command.
    /// </summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), IMvxPluginTargetBindingFactory> _factories =
            new Dictionary<(Type, string), IMvxPluginTargetBindingFactory>();

        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            lock (_factories)
            {
                foreach (var pair in factory.SupportedTypes)
                    _factories[(pair.Type, pair.Name)] = factory;
            }
        }

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            if (target == null)
                return null;
            var factory = FindFactory(target.GetType(), targetName);
            var binding = factory?.CreateBinding(target, targetName);
            return binding ?? CreateReflectionBinding(target, targetName);
        }

        private IMvxPluginTargetBindingFactory FindFactory(Type type, string name)
        {
            lock (_factories)
            {
                for (var current = type; current != null; current = current.BaseType)
                {
                    if (_factories.TryGetValue((current, name), out var factory))
                        return factory;
                    var inheritedInterfaces = current.BaseType?.GetInterfaces() ?? Type.EmptyTypes;
                    foreach (var added in current.GetInterfaces().Except(inheritedInterfaces))
                    {
                        if (_factories.TryGetValue((added, name), out factory))
                            return factory;
                    }
                }
                return null;
            }
        }

        protected virtual IMvxTargetBinding CreateReflectionBinding(object target, string targetName)
        {
            var type = target.GetType();
            var property = type.GetProperties().Where(p => p.Name == targetName && p.GetIndexParameters().Length == 0)
                .OrderByDescending(p => p.DeclaringType == type).FirstOrDefault();
            if (property != null && property.CanWrite)
                return new MvxPropertyInfoTargetBinding(target, property);
            var eventInfo = type.GetEvent(targetName);
            if (eventInfo != null)
                return new MvxEventHandlerEventInfoTargetBinding(target, eventInfo);
            return null;
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string customName,
            Func<TView, IMvxTargetBinding> creator) where TView : class =>
            registry.RegisterFactory(new MvxCustomBindingFactory<TView>(customName, creator));
    }
}

namespace MvvmCross.Binding
{
    public interface IMvxBindingNameRegistry
    {
        void AddOrOverwrite(Type type, string name);
    }
}

namespace MvvmCross.Binding.Binders
{
    public interface IMvxBindingNameLookup
    {
        string DefaultFor(Type type);
    }

    /// <summary>
    /// The binding name used when a binding names no target property, by target type: walking up
    /// from the target's class, each class is checked, then the interfaces that class adds, so the
    /// nearest declaration wins (a TextView subclass that adds IMvxBindingContextOwner gets that
    /// interface's name, not TextView's).
    /// </summary>
    public class MvxBindingNameRegistry : IMvxBindingNameRegistry, IMvxBindingNameLookup
    {
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();

        public void AddOrOverwrite(Type type, string name)
        {
            lock (_names)
            {
                _names[type] = name;
            }
        }

        public string DefaultFor(Type type)
        {
            lock (_names)
            {
                for (var current = type; current != null; current = current.BaseType)
                {
                    if (_names.TryGetValue(current, out var name))
                        return name;
                    var inheritedInterfaces = current.BaseType?.GetInterfaces() ?? Type.EmptyTypes;
                    foreach (var added in current.GetInterfaces().Except(inheritedInterfaces))
                    {
                        if (_names.TryGetValue(added, out name))
                            return name;
                    }
                }
                if (type.IsInterface)
                {
                    foreach (var inherited in type.GetInterfaces())
                    {
                        if (_names.TryGetValue(inherited, out var name))
                            return name;
                    }
                }
                return null;
            }
        }
    }
}

namespace MvvmCross.Binding.Combiners
{
    public interface IMvxValueCombiner
    {
        bool TryGetValue(IEnumerable<object> values, out object value);
    }

    public interface IMvxValueCombinerRegistry
    {
        void AddOrOverwrite(string name, IMvxValueCombiner combiner);
    }

    public class MvxValueCombinerRegistry : IMvxValueCombinerRegistry
    {
        private readonly Dictionary<string, IMvxValueCombiner> _combiners = new Dictionary<string, IMvxValueCombiner>();

        public void AddOrOverwrite(string name, IMvxValueCombiner combiner)
        {
            lock (_combiners)
            {
                _combiners[name] = combiner;
            }
        }

        public IMvxValueCombiner Find(string name)
        {
            lock (_combiners)
            {
                return _combiners.TryGetValue(name, out var combiner) ? combiner : null;
            }
        }
    }
}
