// Stand-in for MvvmCross: list adapters whose item views are inflated from a template and bound to the item.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Generators;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using MvvmCross.WeakSubscription;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
        int DropDownItemTemplateId { get; set; }
        int Count { get; }
        object GetRawItem(int position);
        int GetPosition(object value);
        void NotifyDataSetChanged();
    }

    public interface IMvxAdapterWithChangedEvent : IMvxAdapter
    {
        event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;
    }

    /// <summary>A view group that fills itself from an adapter and follows its changes.</summary>
    public interface IMvxWithChangeAdapter
    {
        IMvxAdapterWithChangedEvent Adapter { get; set; }
        void AdapterOnDataSetChanged(object sender, NotifyCollectionChangedEventArgs eventArgs);
    }

    public static class MvxViewGroupExtensions
    {
        /// <summary>Rebuilds the view group's children: one view from the adapter per item.</summary>
        public static void UpdateDataSetFromChange<T>(this T viewGroup, object sender, NotifyCollectionChangedEventArgs eventArgs)
            where T : ViewGroup, IMvxWithChangeAdapter
        {
            var adapter = viewGroup.Adapter;
            // Every change rebuilds all children here, whatever its action; MvvmCross adds,
            // removes, replaces or moves only the affected child views for those actions and
            // rebuilds everything only on Reset.
            viewGroup.RemoveAllViews();
            if (adapter == null)
                return;
            for (var i = 0; i < adapter.Count; i++)
            {
                var child = (adapter as BaseAdapter)?.GetView(i, null, viewGroup);
                if (child != null)
                    viewGroup.AddView(child);
            }
        }
    }

    public static class MvxAttributeHelpers
    {
        /// <summary>The layout id of the MvxItemTemplate attribute ("@layout/x" or a number), or 0.</summary>
        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs) => ReadTemplateId(attrs, "MvxItemTemplate");

        public static int ReadDropDownListItemTemplateId(Context context, IAttributeSet attrs) => ReadTemplateId(attrs, "MvxDropDownItemTemplate");

        /// <summary>
        /// Attributes are matched here by raw name, and the context passed to both readers goes
        /// unused; MvvmCross reads these template ids through the context's styled attributes.
        /// </summary>
        private static int ReadTemplateId(IAttributeSet attrs, string name)
        {
            if (attrs == null)
                return 0;
            for (var i = 0; i < attrs.AttributeCount; i++)
            {
                if (attrs.GetAttributeName(i) != name)
                    continue;
                var value = attrs.GetAttributeValue(i);
                if (int.TryParse(value, out var id))
                    return id;
                if (value != null && value.StartsWith("@", StringComparison.Ordinal))
                    return MvxResourceIds.Find(value);
            }
            return 0;
        }
    }

    public interface IMvxListItemView
    {
        int TemplateId { get; }
        View Content { get; }
        object DataContext { get; set; }
    }

    /// <summary>
    /// An item view: the template inflated with its own binding context, whose DataContext is the
    /// item; Content is the template's root view, the item view's only child.
    /// </summary>
    public class MvxListItemView : FrameLayout, IMvxListItemView, IMvxBindingContextOwner
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
            : base(context)
        {
            TemplateId = templateId;
            BindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            if (templateId != 0)
            {
                Content = ((IMvxAndroidBindingContext)BindingContext).BindingInflate(templateId, this, false);
                AddView(Content);
            }
        }

        protected MvxListItemView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int TemplateId { get; }

        public View Content { get; protected set; }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set => BindingContext.DataContext = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                BindingContext?.ClearAllBindings();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// An adapter over ItemsSource: it follows the source's collection changes, and gives each
    /// position a view inflated from ItemTemplateId and bound to the item (a view handed back for
    /// reuse is rebound).
    /// </summary>
    public class MvxAdapter : BaseAdapter, IMvxAdapterWithChangedEvent, ISpinnerAdapter
    {
        private IEnumerable _itemsSource;
        private IDisposable _subscription;
        private int _itemTemplateId;
        private int _dropDownItemTemplateId;

        public MvxAdapter(Context context) : this(context, null)
        {
        }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, new MvvmCross.Platforms.Android.Views.MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));
        }

        protected MvxAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

        /// <summary>A template set after the items rebuilds the rows from it.</summary>
        public int ItemTemplateId
        {
            get => _itemTemplateId;
            set
            {
                if (_itemTemplateId == value)
                    return;
                _itemTemplateId = value;
                if (_itemsSource != null)
                    NotifyDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public int DropDownItemTemplateId
        {
            get => _dropDownItemTemplateId;
            set
            {
                if (_dropDownItemTemplateId == value)
                    return;
                _dropDownItemTemplateId = value;
                if (_itemsSource != null)
                    NotifyDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        [MvxSetToNullAfterBinding]
        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            if (ReferenceEquals(_itemsSource, value))
                return;
            _subscription?.Dispose();
            _subscription = null;
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged observable)
                _subscription = observable.WeakSubscribe(OnItemsSourceCollectionChanged);
            NotifyDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged(e);

        /// <summary>Raised after each change of the items has been announced to the adapter's views.</summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> DataSetChanged;

        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            base.NotifyDataSetChanged();
            DataSetChanged?.Invoke(this, e);
        }

        public override int Count => _itemsSource.Count();

        public virtual object GetRawItem(int position) => _itemsSource.ElementAt(position);

        public override Java.Lang.Object GetItem(int position) => new MvxJavaContainer(GetRawItem(position));

        public override long GetItemId(int position) => position;

        public virtual int GetPosition(object value) => _itemsSource?.GetPosition(value) ?? -1;

        public override View GetView(int position, View convertView, ViewGroup parent) =>
            GetView(position, convertView, parent, ItemTemplateId);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) =>
            GetView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            if (_itemsSource == null || position < 0 || position >= Count)
                return null;
            return GetBindableView(convertView, GetRawItem(position), parent, templateId);
        }

        protected virtual View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if (templateId == 0)
                return GetSimpleView(convertView, dataContext);
            if (convertView is IMvxListItemView reusable && reusable.TemplateId == templateId)
            {
                BindBindableView(dataContext, reusable);
                return convertView;
            }
            var view = CreateBindableView(dataContext, parent, templateId);
            BindBindableView(dataContext, view);
            return view as View;
        }

        protected virtual View GetSimpleView(View convertView, object dataContext)
        {
            var text = convertView as TextView ?? new TextView(Context);
            text.Text = dataContext?.ToString();
            return text;
        }

        protected virtual IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId) =>
            MvxListItemViewGenerator.Create(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);

        protected virtual void BindBindableView(object source, IMvxListItemView viewToUse) => viewToUse.DataContext = source;
    }

    /// <summary>Carries a .NET object where Android wants a Java object.</summary>
    public class MvxJavaContainer : Java.Lang.Object
    {
        public MvxJavaContainer(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
