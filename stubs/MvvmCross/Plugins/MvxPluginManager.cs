// Stand-in for MvvmCross: plugins (a class with Load, marked [MvxPlugin]) and the manager that loads each once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross.Plugin
{
    public interface IMvxPlugin
    {
        void Load();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MvxPluginAttribute : Attribute
    {
    }

    public interface IMvxPluginManager
    {
        IEnumerable<Type> LoadedPlugins { get; }
        void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin;
        void EnsurePluginLoaded(Type type, bool forceLoad = false);
        bool IsPluginLoaded<T>() where T : IMvxPlugin;
        void LoadPlugins(IEnumerable<Assembly> assemblies);
    }

    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly HashSet<Type> _loaded = new HashSet<Type>();
        private readonly IMvxIoCProvider _iocProvider;

        public MvxPluginManager(IMvxIoCProvider iocProvider = null)
        {
            _iocProvider = iocProvider;
        }

        public IEnumerable<Type> LoadedPlugins
        {
            get
            {
                lock (_loaded)
                {
                    return _loaded.ToList();
                }
            }
        }

        public void EnsurePluginLoaded<TPlugin>(bool forceLoad = false) where TPlugin : IMvxPlugin =>
            EnsurePluginLoaded(typeof(TPlugin), forceLoad);

        /// <summary>Builds the plugin through IoC and calls Load, once per type (again when forced).</summary>
        public void EnsurePluginLoaded(Type type, bool forceLoad = false)
        {
            lock (_loaded)
            {
                if (_loaded.Contains(type) && !forceLoad)
                    return;
                _loaded.Add(type);
            }
            var plugin = (IMvxPlugin)(_iocProvider ?? Mvx.IoCProvider).IoCConstruct(type);
            plugin.Load();
        }

        public bool IsPluginLoaded<T>() where T : IMvxPlugin
        {
            lock (_loaded)
            {
                return _loaded.Contains(typeof(T));
            }
        }

        /// <summary>Loads every plugin class marked [MvxPlugin] in the given assemblies.</summary>
        public void LoadPlugins(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies.Distinct())
            {
                Type[] types;
                try
                {
                    types = assembly.GetExportedTypes();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var type in types.Where(t => !t.IsAbstract && typeof(IMvxPlugin).IsAssignableFrom(t)
                                                      && t.GetCustomAttribute<MvxPluginAttribute>() != null))
                    EnsurePluginLoaded(type);
            }
        }
    }
}
