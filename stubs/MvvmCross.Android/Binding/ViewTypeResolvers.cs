// Stand-in for MvvmCross: resolving layout element names to view types (abbreviated and namespace-listed names).
using System;
using System.Collections.Generic;
using Android.Views;
using MvvmCross.IoC;

namespace MvvmCross.Platforms.Android.Binding.Binders.ViewTypeResolvers
{
    public interface IMvxViewTypeResolver
    {
        Type Resolve(string tagName);
    }

    public interface IMvxAxmlNameViewTypeResolver : IMvxViewTypeResolver
    {
        /// <summary>Short names for namespaces: "Mvx.MvxListView" with "Mvx" mapped to a namespace.</summary>
        IDictionary<string, string> ViewNamespaceAbbreviations { get; }
    }

    public interface IMvxNamespaceListViewTypeResolver : IMvxViewTypeResolver
    {
        void Add(string namespaceName);
    }

    public class MvxAxmlNameViewTypeResolver : IMvxAxmlNameViewTypeResolver
    {
        private readonly IMvxTypeCache<View> _typeCache;

        public MvxAxmlNameViewTypeResolver(IMvxTypeCache<View> typeCache)
        {
            _typeCache = typeCache;
        }

        public IDictionary<string, string> ViewNamespaceAbbreviations { get; } = new Dictionary<string, string>();

        public Type Resolve(string tagName)
        {
            var dot = tagName.IndexOf('.');
            if (dot > 0 && ViewNamespaceAbbreviations.TryGetValue(tagName.Substring(0, dot), out var ns))
                tagName = ns + tagName.Substring(dot);
            return _typeCache.LowerCaseFullNameCache.TryGetValue(tagName.ToLowerInvariant(), out var type) ? type : null;
        }
    }

    public class MvxNamespaceListViewTypeResolver : IMvxNamespaceListViewTypeResolver
    {
        private readonly IMvxTypeCache<View> _typeCache;
        private readonly List<string> _namespaces = new List<string>();

        public MvxNamespaceListViewTypeResolver(IMvxTypeCache<View> typeCache)
        {
            _typeCache = typeCache;
        }

        public void Add(string namespaceName) => _namespaces.Add(namespaceName);

        public Type Resolve(string tagName)
        {
            foreach (var ns in _namespaces)
            {
                if (_typeCache.FullNameCache.TryGetValue(ns + "." + tagName, out var type))
                    return type;
            }
            return null;
        }
    }
}
