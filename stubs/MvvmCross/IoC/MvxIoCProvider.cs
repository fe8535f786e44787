// Stand-in for MvvmCross: the IoC container (registrations by type, singletons built once, constructor injection).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MvvmCross.Base;

namespace MvvmCross.IoC
{
    public class MvxIoCProvider : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        private static readonly object CreationLock = new object();

        /// <summary>Creates the process-wide container unless one already exists; returns it.</summary>
        public static IMvxIoCProvider Initialize()
        {
            lock (CreationLock)
            {
                return Instance ?? new MvxIoCProvider();
            }
        }

        private interface IResolver
        {
            object Resolve();
            bool IsSingleton { get; }
        }

        private sealed class InstanceResolver : IResolver
        {
            private readonly object _instance;
            public InstanceResolver(object instance) => _instance = instance;
            public object Resolve() => _instance;
            public bool IsSingleton => true;
        }

        private sealed class FactoryResolver : IResolver
        {
            private readonly Func<object> _factory;
            public FactoryResolver(Func<object> factory) => _factory = factory;
            public object Resolve() => _factory();
            public bool IsSingleton => false;
        }

        /// <summary>Runs its factory on the first resolve only; later resolves get that same object.</summary>
        private sealed class LazySingletonResolver : IResolver
        {
            private readonly Func<object> _factory;
            private readonly object _lock = new object();
            private object _instance;
            private bool _built;
            private int _buildingThread = -1;

            public LazySingletonResolver(Func<object> factory) => _factory = factory;

            public bool IsSingleton => true;

            public object Resolve()
            {
                if (_built)
                    return _instance;
                lock (_lock)
                {
                    if (_built)
                        return _instance;
                    if (_buildingThread == Environment.CurrentManagedThreadId)
                        throw new MvxIoCResolveException("Circular dependency while building a singleton");
                    _buildingThread = Environment.CurrentManagedThreadId;
                    try
                    {
                        _instance = _factory();
                        _built = true;
                    }
                    finally
                    {
                        _buildingThread = -1;
                    }
                    return _instance;
                }
            }
        }

        private readonly Dictionary<Type, IResolver> _resolvers = new Dictionary<Type, IResolver>();
        private readonly object _lock = new object();

        private void SetResolver(Type type, IResolver resolver)
        {
            lock (_lock)
            {
                _resolvers[type] = resolver;
            }
        }

        private bool TryGetResolver(Type type, out IResolver resolver)
        {
            lock (_lock)
            {
                return _resolvers.TryGetValue(type, out resolver);
            }
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type) => TryGetResolver(type, out _);

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (TryResolve(type, out var resolved))
                return resolved;
            throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var obj);
            resolved = obj as T;
            return found && resolved != null;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            if (TryGetResolver(type, out var resolver))
            {
                resolved = resolver.Resolve();
                return true;
            }
            resolved = null;
            return false;
        }

        public T GetSingleton<T>() where T : class => (T)GetSingleton(typeof(T));

        public object GetSingleton(Type type)
        {
            if (TryGetResolver(type, out var resolver))
            {
                if (!resolver.IsSingleton)
                    throw new MvxIoCResolveException($"{type.FullName} is registered as a type, not as a singleton");
                return resolver.Resolve();
            }
            throw new MvxIoCResolveException($"No singleton registered for {type.FullName}");
        }

        public T Create<T>() where T : class => (T)Create(typeof(T));

        /// <summary>A registered type is resolved; an unregistered class is built by constructor injection.</summary>
        public object Create(Type type) => TryResolve(type, out var resolved) ? resolved : IoCConstruct(type);

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Tries the public constructors from the most parameters to the fewest and uses the first
        /// whose parameters all resolve (a parameter with a default value may stay unresolved).
        /// </summary>
        public object IoCConstruct(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsInterface)
                throw new MvxIoCResolveException($"Cannot construct the abstract type {type.FullName}");

            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToList();
            if (constructors.Count == 0)
                throw new MvxIoCResolveException($"{type.FullName} has no public constructor");

            string firstFailure = null;
            // When a constructor has a parameter that cannot be resolved and has no default, this
            // stub moves on to the constructor with the next fewest parameters. MvvmCross uses
            // only the constructor with the most parameters and throws if one of its parameters
            // cannot be resolved.
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var arguments = new object[parameters.Length];
                string failure = null;
                for (var i = 0; i < parameters.Length; i++)
                {
                    if (TryResolve(parameters[i].ParameterType, out var argument))
                    {
                        arguments[i] = argument;
                    }
                    else if (parameters[i].HasDefaultValue)
                    {
                        arguments[i] = parameters[i].DefaultValue;
                    }
                    else
                    {
                        failure = $"parameter {parameters[i].Name} of type {parameters[i].ParameterType.FullName} is not registered";
                        break;
                    }
                }
                if (failure == null)
                {
                    try
                    {
                        return constructor.Invoke(arguments);
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        throw new MvxIoCResolveException(ex.InnerException, $"Constructing {type.FullName} failed: {ex.InnerException.Message}");
                    }
                }
                firstFailure ??= failure;
            }
            throw new MvxIoCResolveException($"Failed to construct {type.FullName}: {firstFailure}");
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => SetResolver(typeof(TInterface), new FactoryResolver(() => constructor()));

        public void RegisterType(Type type, Func<object> constructor)
            => SetResolver(type, new FactoryResolver(constructor));

        public void RegisterType(Type tFrom, Type tTo)
            => SetResolver(tFrom, new FactoryResolver(() => IoCConstruct(tTo)));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => SetResolver(typeof(TInterface), new InstanceResolver(theObject));

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => SetResolver(typeof(TInterface), new LazySingletonResolver(() => theConstructor()));

        public void RegisterSingleton(Type tInterface, object theObject)
            => SetResolver(tInterface, new InstanceResolver(theObject));

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
            => SetResolver(tInterface, new LazySingletonResolver(theConstructor));

        public TInterface ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            var instance = IoCConstruct<TType>();
            RegisterSingleton<TInterface>(instance);
            return instance;
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(() => IoCConstruct<TType>());

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => RegisterSingleton(constructor);

        public void LazyConstructAndRegisterSingleton<TInterface, TParameter1>(Func<TParameter1, TInterface> constructor)
            where TInterface : class where TParameter1 : class
            => RegisterSingleton<TInterface>(() => constructor(Resolve<TParameter1>()));

        public void LazyConstructAndRegisterSingleton<TInterface, TParameter1, TParameter2>(Func<TParameter1, TParameter2, TInterface> constructor)
            where TInterface : class where TParameter1 : class where TParameter2 : class
            => RegisterSingleton<TInterface>(() => constructor(Resolve<TParameter1>(), Resolve<TParameter2>()));

        public void LazyConstructAndRegisterSingleton<TInterface, TParameter1, TParameter2, TParameter3>(Func<TParameter1, TParameter2, TParameter3, TInterface> constructor)
            where TInterface : class where TParameter1 : class where TParameter2 : class where TParameter3 : class
            => RegisterSingleton<TInterface>(() => constructor(Resolve<TParameter1>(), Resolve<TParameter2>(), Resolve<TParameter3>()));
    }
}
