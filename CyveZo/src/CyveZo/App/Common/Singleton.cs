using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Common
{
    /// <summary>
    /// The managers of the app, one instance per type. A factory is set for each type; the
    /// instance is created from it once, after the managers it depends on, and every Get hands
    /// out that same instance.
    /// </summary>
    public static class Singleton
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<Type, IManagerFactory> Factories = new Dictionary<Type, IManagerFactory>();
        private static readonly List<Type> Installed = new List<Type>();
        private static readonly Dictionary<Type, Task<object>> Instances = new Dictionary<Type, Task<object>>();
        // The types being created on the current call chain, so a dependency cycle is not awaited.
        private static readonly AsyncLocal<ImmutableHashSet<Type>> Creating = new AsyncLocal<ImmutableHashSet<Type>>();
        private static bool _systemReady;

        /// <summary>
        /// Sets the factory for T. Setting it again replaces the factory, and the next Get creates
        /// a new instance from it.
        /// </summary>
        public static void Set<T>(IManagerFactory factory)
        {
            Set(typeof(T), factory);
        }

        public static void Set(Type type, IManagerFactory factory)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            lock (Sync)
            {
                Factories[type] = factory;
                Instances.Remove(type);
                if (!Installed.Contains(type))
                    Installed.Add(type);
            }
        }

        /// <summary>
        /// The types that have a factory set, in the order they were first set.
        /// </summary>
        public static IEnumerable<Type> ManagerTypesInstalled
        {
            get
            {
                lock (Sync)
                {
                    return Installed.ToArray();
                }
            }
        }

        public static async Task<T> Get<T>()
        {
            return (T)await Get(typeof(T)).ConfigureAwait(false);
        }

        /// <summary>
        /// The instance for the type, created from its factory on the first call. A creation that
        /// failed is tried again on the next call.
        /// </summary>
        public static Task<object> Get(Type type)
        {
            TaskCompletionSource<object> creation;
            IManagerFactory factory;

            lock (Sync)
            {
                if (Instances.TryGetValue(type, out var existing) && !existing.IsFaulted && !existing.IsCanceled)
                    return existing;

                if (!Factories.TryGetValue(type, out factory))
                    return Task.FromException<object>(new InvalidOperationException("No manager factory is set for " + type.FullName));

                creation = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                Instances[type] = creation.Task;
            }

            _ = CreateAsync(type, factory, creation);
            return creation.Task;
        }

        /// <summary>
        /// Creates the managers whose factories ask to be created at start (EAGER and Sync). A
        /// failure is logged; that manager is tried again on its first Get. Then the manager
        /// system is ready: every <see cref="IManager"/> created so far is told, and each one
        /// created later is told as soon as it exists.
        /// </summary>
        public static async Task StartUp()
        {
            List<Type> startTypes;
            lock (Sync)
            {
                startTypes = Installed.Where(t => Factories[t].InitializationMode == ManagerInitializationMode.EAGER
                                                || Factories[t].InitializationMode == ManagerInitializationMode.Sync).ToList();
            }

            foreach (var type in startTypes)
            {
                try
                {
                    await Get(type).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    LogProvider.LogManager.GetLogger(typeof(Singleton)).Error(e, "Creating {0} at start up failed", type.FullName);
                }
            }

            List<Task<object>> created;
            lock (Sync)
            {
                _systemReady = true;
                created = Instances.Values.Where(t => t.IsCompletedSuccessfully).ToList();
            }
            foreach (var manager in created.Select(t => t.Result).OfType<IManager>())
                manager.OnManagerSystemReady();
        }

        /// <summary>
        /// Tells every created <see cref="IManager"/> that the manager system stops.
        /// </summary>
        public static void ShutDown()
        {
            List<Task<object>> created;
            lock (Sync)
            {
                _systemReady = false;
                created = Instances.Values.Where(t => t.IsCompletedSuccessfully).ToList();
            }
            foreach (var manager in created.Select(t => t.Result).OfType<IManager>())
                manager.OnManagerSystemShutdown();
        }

        private static async Task CreateAsync(Type type, IManagerFactory factory, TaskCompletionSource<object> creation)
        {
            var chain = (Creating.Value ?? ImmutableHashSet<Type>.Empty).Add(type);
            Creating.Value = chain;
            try
            {
                foreach (var dependency in factory.Dependencies ?? Enumerable.Empty<Type>())
                {
                    bool installed;
                    lock (Sync)
                    {
                        installed = Factories.ContainsKey(dependency);
                    }

                    if (installed && !chain.Contains(dependency))
                        await Get(dependency).ConfigureAwait(false);
                }

                var instance = await factory.CreateInstance().ConfigureAwait(false);
                bool ready;
                lock (Sync)
                {
                    ready = _systemReady;
                }
                creation.TrySetResult(instance);
                if (ready && instance is IManager manager)
                    manager.OnManagerSystemReady();
            }
            catch (Exception e)
            {
                creation.TrySetException(e);
            }
        }
    }
}
