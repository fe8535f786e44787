// Stand-in for MvvmCross: a cache of the types of chosen assemblies that derive from one base type, by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.IoC
{
    public interface IMvxTypeCache<TType>
    {
        Dictionary<string, Type> LowerCaseFullNameCache { get; }
        Dictionary<string, Type> FullNameCache { get; }
        Dictionary<string, Type> NameCache { get; }
        void AddAssembly(Assembly assembly);
    }

    public class MvxTypeCache<TType> : IMvxTypeCache<TType>
    {
        private readonly HashSet<Assembly> _assemblies = new HashSet<Assembly>();

        public Dictionary<string, Type> LowerCaseFullNameCache { get; } = new Dictionary<string, Type>();
        public Dictionary<string, Type> FullNameCache { get; } = new Dictionary<string, Type>();
        public Dictionary<string, Type> NameCache { get; } = new Dictionary<string, Type>();

        public void AddAssembly(Assembly assembly)
        {
            if (assembly == null || !_assemblies.Add(assembly))
                return;
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types.Where(t => !t.IsAbstract && typeof(TType).IsAssignableFrom(t) && t.FullName != null))
            {
                LowerCaseFullNameCache[type.FullName.ToLowerInvariant()] = type;
                FullNameCache[type.FullName] = type;
                NameCache[type.Name] = type;
            }
        }
    }
}
