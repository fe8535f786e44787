// Stand-in for Android: Android.Views.LayoutInflater (inflates the layout XML embedded as Resources/layout/<name>.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, System.Exception inner) : base(message) { Inner = inner; }
        public System.Exception Inner { get; }
        public override string ToString() => base.ToString() + (Inner != null ? "\n ---> " + Inner : "");
    }

    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly string[] plainPrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        static int typeCacheAssemblies = -1;

        public interface IFactory : IJavaObject { View OnCreateView(string name, Context context, IAttributeSet attrs); }
        public interface IFactory2 : IFactory { View OnCreateView(View parent, string name, Context context, IAttributeSet attrs); }

        protected LayoutInflater(Context context) { Context = context; }
        protected LayoutInflater(LayoutInflater original, Context newContext) { Context = newContext; Factory = original.Factory; Factory2 = original.Factory2; }
        protected LayoutInflater(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        sealed class Default : LayoutInflater
        {
            public Default(Context context) : base(context) { }
            public Default(LayoutInflater original, Context context) : base(original, context) { }
            public override LayoutInflater CloneInContext(Context newContext) => new Default(this, newContext);
        }

        public static LayoutInflater From(Context context) => new Default(context);
        public static LayoutInflater FromContext(Context context) => From(context);

        public Context Context { get; }
        public IFactory Factory { get; set; }
        public IFactory2 Factory2 { get; set; }
        /// <summary>
        /// Overwrites any earlier factory, unlike Android, which throws if a factory is already
        /// set.
        /// </summary>
        public void SetFactory2(IFactory2 factory) => Factory2 = factory;
        public virtual LayoutInflater CloneInContext(Context newContext) => new Default(this, newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // The layout is read as plain XML text, not as Android's compiled binary XML.
            var stream = ResourceTable.Open(resource, out var name) ?? throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is no layout");
            XDocument doc;
            using (stream) doc = XDocument.Load(stream);
            try { return Inflate(doc.Root, root, attachToRoot); }
            catch (InflateException) { throw; }
            catch (System.Exception e) { throw new InflateException("Binary XML file " + name + ": Error inflating " + doc.Root?.Name.LocalName, e); }
        }

        View Inflate(XElement element, ViewGroup root, bool attachToRoot)
        {
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root);
                return root;
            }
            var attrs = Attributes(element);
            var view = CreateViewFromTag(root, element, attrs);
            var lp = root?.GenerateLayoutParams(attrs);
            if (view is ViewGroup group) InflateChildren(element, group);
            view.FinishInflate();
            if (root != null && attachToRoot) root.AddView(view, lp);
            else if (lp != null) view.LayoutParameters = lp;
            return attachToRoot && root != null ? root : view;
        }

        void InflateChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var element in parentElement.Elements())
            {
                switch (element.Name.LocalName)
                {
                    // Both are skipped here, whereas Android requests focus for the parent or sets
                    // its tag.
                    case "requestFocus":
                    case "tag":
                        continue;
                    case "include":
                        var layout = ResourceTable.IdOf((string)element.Attribute("layout"));
                        var count = parent.ChildCount;
                        Inflate(layout, parent, true);
                        var attrs = Attributes(element);
                        var id = ResourceTable.IdOf(attrs.Find(AndroidNs, "id"));
                        if (parent.ChildCount == count + 1)
                        {
                            var included = parent.GetChildAt(count);
                            if (id != 0) included.Id = id;
                            var vis = attrs.Find(AndroidNs, "visibility");
                            if (vis != null) included.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                            if (attrs.Find(AndroidNs, "layout_width") != null) included.LayoutParameters = parent.GenerateLayoutParams(attrs);
                        }
                        continue;
                    default:
                        Inflate(element, parent, true);
                        continue;
                }
            }
        }

        static XmlAttributeSet Attributes(XElement element)
        {
            var set = new XmlAttributeSet();
            foreach (var a in element.Attributes())
                if (!a.IsNamespaceDeclaration) set.Add(a.Name.NamespaceName, a.Name.LocalName, a.Value);
            return set;
        }

        View CreateViewFromTag(View parent, XElement element, XmlAttributeSet attrs)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = attrs.Find("", "class") ?? name;
            var view = Factory2?.OnCreateView(parent, name, Context, attrs) ?? Factory?.OnCreateView(name, Context, attrs);
            if (view != null) return view;
            // If no fragment type or activity is found, an empty FrameLayout stands in, where
            // Android would fail the inflation.
            if (name == "fragment") return CreateFragmentView(attrs) ?? new Android.Widget.FrameLayout(Context, attrs);
            return name.Contains('.') ? CreateView(Context, name, attrs) : OnCreateView(name, attrs);
        }

        /// <summary>
        /// A &lt;fragment&gt; naming a platform fragment (android:name or class): the fragment is created, added to the
        /// activity's fragment manager under the element's id (or found there again), and its view takes the element's place.
        /// </summary>
        View CreateFragmentView(XmlAttributeSet attrs)
        {
            var className = attrs.Find(AndroidNs, "name") ?? attrs.Find("", "class");
            var activity = Context as Android.App.Activity ?? (Context as ContextWrapper)?.BaseContext as Android.App.Activity;
            var type = className == null || activity == null ? null : FindFragmentType(className);
            if (type == null) return null;
            var id = ResourceTable.IdOf(attrs.Find(AndroidNs, "id"));
            var fragment = activity.FragmentManager.FindFragmentById(id);
            if (fragment == null || fragment.GetType() != type)
            {
                fragment = (Android.App.Fragment)Activator.CreateInstance(type);
                activity.FragmentManager.Add(id, fragment, attrs.Find(AndroidNs, "tag"), inLayout: true);
            }
            var view = fragment.View;
            if (view == null || view.Parent != null) return null;
            view.Id = id;
            return view;
        }

        static Type FindFragmentType(string className) =>
            FindType(className) is Type type && typeof(Android.App.Fragment).IsAssignableFrom(type) ? type : null;

        protected virtual View OnCreateView(string name, IAttributeSet attrs)
        {
            // Lookup goes through FindType, which matches .NET type names case-insensitively,
            // unlike Android's case-sensitive class lookup.
            foreach (var prefix in plainPrefixes)
            {
                var type = FindType(prefix + name);
                if (type != null) return Construct(type, name, attrs);
            }
            throw new InflateException("Error inflating class " + name + ": no such view class");
        }

        public View CreateView(Context viewContext, string name, IAttributeSet attrs)
        {
            var type = FindType(name) ?? (name.StartsWith("com.", StringComparison.OrdinalIgnoreCase) ? FindType(name.Substring(4)) : null)
                ?? throw new InflateException("Error inflating class " + name + ": no such view class");
            return Construct(type, name, attrs, viewContext);
        }

        View Construct(Type type, string name, IAttributeSet attrs, Context context = null)
        {
            context ??= Context;
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (ctor != null) return (View)ctor.Invoke(new object[] { context, attrs });
                // Falls back to a (Context) constructor, which Android does not do: there the
                // two-argument constructor is required.
                ctor = type.GetConstructor(new[] { typeof(Context) }) ?? throw new InflateException("Error inflating class " + name + ": no (Context, IAttributeSet) constructor");
                return (View)ctor.Invoke(new object[] { context });
            }
            catch (TargetInvocationException e) { throw new InflateException("Error inflating class " + name, e.InnerException); }
        }

        /// <summary>A view (or platform fragment) class by its full name, matched case-insensitively against the loaded assemblies (and those they reference).</summary>
        internal static Type FindType(string fullName)
        {
            lock (typeCache)
            {
                if (Lookup(fullName, out var type)) return type;
                var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
                var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                while (pending.Count > 0)
                    foreach (var reference in pending.Dequeue().GetReferencedAssemblies())
                        if (loaded.Add(reference.Name))
                            try { pending.Enqueue(Assembly.Load(reference)); } catch { }
                typeCacheAssemblies = -1;
                return Lookup(fullName, out type) ? type : null;
            }
        }

        static bool Lookup(string fullName, out Type type)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length != typeCacheAssemblies)
            {
                typeCacheAssemblies = assemblies.Length;
                typeCache.Clear();
                foreach (var assembly in assemblies)
                {
                    if (assembly.IsDynamic) continue;
                    Type[] types;
                    try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); } catch { continue; }
                    foreach (var t in types)
                    {
                        if (t.FullName == null || t.IsAbstract) continue;
                        if (typeof(View).IsAssignableFrom(t)) typeCache.TryAdd(t.FullName.Replace('+', '.'), t);
                        // A platform fragment (a layout's <fragment>) also goes by its Java name.
                        else if (typeof(Android.App.Fragment).IsAssignableFrom(t))
                        {
                            typeCache.TryAdd(t.FullName.Replace('+', '.'), t);
                            if (t.GetCustomAttribute<RegisterAttribute>()?.Name is string javaName) typeCache.TryAdd(javaName.Replace('/', '.'), t);
                        }
                    }
                }
            }
            return typeCache.TryGetValue(fullName, out type);
        }
    }
}
