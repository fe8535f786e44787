// Stand-in for MvvmCross: a view pager adapter whose pages are item templates bound to the items.
using System;
using System.Collections;
using System.Collections.Specialized;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.WeakSubscription;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public class MvxBindablePagerAdapter : PagerAdapter
    {
        protected IEnumerable _itemsSource;
        protected IDisposable _subscription;
        protected ViewGroup _parent;

        public MvxBindablePagerAdapter(Context context) : this(context, null)
        {
        }

        public MvxBindablePagerAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            Context = context;
            BindingContext = bindingContext ?? new MvxAndroidBindingContext(context, new MvvmCross.Platforms.Android.Views.MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));
        }

        protected MvxBindablePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected Context Context { get; }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public int ItemTemplateId { get; set; }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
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
            NotifyDataSetChanged();
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int Count => _itemsSource.Count();

        public virtual object GetRawItem(int position) => _itemsSource.ElementAt(position);

        public virtual int GetPosition(object item) => _itemsSource?.GetPosition(item) ?? -1;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ReferenceEquals(view, @object);

        /// <summary>The page view the pager shows as its current item.</summary>
        public View SelectedView { get; private set; }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            SelectedView = @object as View;
            base.SetPrimaryItem(container, position, @object);
        }

        /// <summary>Every item's page is rebuilt when the data set changes.</summary>
        public override int GetItemPosition(Java.Lang.Object @object) => PositionNone;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            _parent = container;
            var view = GetView(position, null, container, ItemTemplateId);
            container.AddView(view);
            return view;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            if (objectValue is View view)
                container.RemoveView(view);
        }

        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            var item = GetRawItem(position);
            var listItem = Generators.MvxListItemViewGenerator.Create(Context, BindingContext.LayoutInflaterHolder, item, parent, templateId);
            BindBindableView(item, listItem);
            var content = listItem.Content;
            if (content != null)
                listItem.RemoveView(content);
            return content ?? listItem;
        }

        protected virtual void BindBindableView(object source, IMvxListItemView viewToUse) => viewToUse.DataContext = source;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _subscription?.Dispose();
                _subscription = null;
            }
            base.Dispose(disposing);
        }
    }
}
