// Stand-in for MvvmCross: Android binding contexts, layout inflation that applies MvxBind attributes, and BindingInflate.
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings;
using MvvmCross.Platforms.Android.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup);

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToParent);
    }

    /// <summary>
    /// A binding context that inflates layouts: every view whose XML element carries an MvxBind
    /// attribute gets those bindings as soon as the view is created (before its children are
    /// inflated and its OnFinishInflate runs), registered here so they follow this context's DataContext.
    /// </summary>
    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        protected Context DroidContext => _droidContext;

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup) =>
            BindingInflate(resourceId, viewGroup, viewGroup != null);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToParent)
        {
            var inflater = LayoutInflaterHolder?.LayoutInflater as MvxLayoutInflater
                           ?? new MvxLayoutInflater(LayoutInflaterHolder?.LayoutInflater?.Context ?? _droidContext);
            using (MvxLayoutInflater.CollectBindings(BindView))
            {
                return inflater.Inflate(resourceId, viewGroup, attachToParent);
            }
        }

        private void BindView(View view, string bindText)
        {
            foreach (var description in MvxBindingTextParser.Parse(bindText))
                RegisterBinding(view, new MvxFullBinding(view, description));
        }
    }

    public static class MvxAndroidBindingContextHelpers
    {
        public static IMvxAndroidBindingContext AndroidBindingContext(this IMvxBindingContextOwner owner) =>
            owner.BindingContext as IMvxAndroidBindingContext
            ?? throw new InvalidOperationException("The owner's BindingContext is not an IMvxAndroidBindingContext");

        /// <summary>
        /// Makes the owner's binding context an Android one (able to inflate layouts), keeping its
        /// data context; a fragment's inflater uses the fragment's context at inflation time.
        /// </summary>
        public static void EnsureBindingContextIsSet(this IMvxBindingContextOwner owner)
        {
            if (owner.BindingContext is IMvxAndroidBindingContext)
                return;
            Func<global::Android.Content.Context> context = () =>
                (owner as AndroidX.Fragment.App.Fragment)?.Context
                ?? (owner as View)?.Context
                ?? owner as global::Android.Content.Context
                ?? global::Android.App.Application.Context;
            var dataContext = owner.BindingContext?.DataContext;
            owner.BindingContext = new MvxAndroidBindingContext(context(), new MvxContextLayoutInflaterHolder(context), dataContext);
        }

        /// <summary>Inflates the layout through the owner's Android binding context, binding what the layout names.</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup) =>
            owner.AndroidBindingContext().BindingInflate(resourceId, viewGroup);

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToParent) =>
            owner.AndroidBindingContext().BindingInflate(resourceId, viewGroup, attachToParent);
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public class MvxSimpleLayoutInflaterHolder : Binding.BindingContext.IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater layoutInflater)
        {
            LayoutInflater = layoutInflater;
        }

        public LayoutInflater LayoutInflater { get; }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>
    /// A layout inflater that hands each view it creates, with the MvxBind text of its element,
    /// to the BindingInflate that is running, so that it binds the view at once.
    /// </summary>
    public class MvxLayoutInflater : LayoutInflater
    {
        [ThreadStatic]
        private static Action<View, string> _collector;

        public MvxLayoutInflater(Context context) : base(context)
        {
            Factory2 = new BindingFactory(this);
        }

        protected MvxLayoutInflater(LayoutInflater original, Context newContext) : base(original, newContext)
        {
            Factory2 = new BindingFactory(this);
        }

        public override LayoutInflater CloneInContext(Context newContext) => new MvxLayoutInflater(this, newContext);

        internal static IDisposable CollectBindings(Action<View, string> collector)
        {
            var previous = _collector;
            _collector = collector;
            return new Restore(() => _collector = previous);
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _action;
            public Restore(Action action) => _action = action;
            public void Dispose() => _action();
        }

        private View CreateNamedView(string name, Context context, IAttributeSet attrs) =>
            name.Contains(".") ? CreateView(context, name, attrs) : OnCreateView(name, attrs);

        internal static string FindBindText(IAttributeSet attrs)
        {
            if (attrs == null)
                return null;
            for (var i = 0; i < attrs.AttributeCount; i++)
            {
                // Only an attribute whose raw name is exactly MvxBind is read here, whatever its
                // XML namespace; MvvmCross also reads MvxLang and finds its attributes through the
                // context's styled attributes.
                if (attrs.GetAttributeName(i) == "MvxBind")
                    return attrs.GetAttributeValue(i);
            }
            return null;
        }

        private sealed class BindingFactory : Java.Lang.Object, IFactory2
        {
            private readonly MvxLayoutInflater _owner;

            public BindingFactory(MvxLayoutInflater owner) => _owner = owner;

            public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs) => OnCreateView(name, context, attrs);

            public View OnCreateView(string name, Context context, IAttributeSet attrs)
            {
                if (name == "fragment" || name == "view" || name == "merge" || name == "include")
                    return null;
                var view = _owner.CreateNamedView(name, context, attrs);
                var bindText = FindBindText(attrs);
                if (view != null && !string.IsNullOrWhiteSpace(bindText))
                    _collector?.Invoke(view, bindText);
                return view;
            }
        }
    }
}
