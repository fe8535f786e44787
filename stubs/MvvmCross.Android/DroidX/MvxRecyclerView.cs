// Stand-in for MvvmCross: the bindable RecyclerView, its adapter and view holders, and item template selection.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.WeakSubscription;

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }
        int GetItemViewType(object forItemObject);
        int GetItemLayoutId(int fromViewType);
    }

    /// <summary>One template for every item: the view type is the template's layout id.</summary>
    public class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        public MvxDefaultTemplateSelector()
        {
        }

        public MvxDefaultTemplateSelector(int itemTemplateId)
        {
            ItemTemplateId = itemTemplateId;
        }

        public int ItemTemplateId { get; set; }

        public int GetItemViewType(object forItemObject) => ItemTemplateId;

        public int GetItemLayoutId(int fromViewType) => fromViewType;
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    public interface IMvxRecyclerViewHolder : IMvxBindingContextOwner
    {
        object DataContext { get; set; }
        int Id { get; set; }
        event EventHandler<EventArgs> Click;
        event EventHandler<EventArgs> LongClick;
        void OnAttachedToWindow();
        void OnDetachedFromWindow();
        void OnViewRecycled();
    }

    /// <summary>A view holder with its own binding context; clicks on the item view raise Click / LongClick with the holder as sender.</summary>
    public class MvxRecyclerViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, IMvxRecyclerViewHolder
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
            itemView.Click += OnItemViewClick;
            itemView.LongClick += OnItemViewLongClick;
        }

        protected MvxRecyclerViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext?.DataContext;
            set => BindingContext.DataContext = value;
        }

        public int Id { get; set; }

        public event EventHandler<EventArgs> Click;

        public event EventHandler<EventArgs> LongClick;

        private void OnItemViewClick(object sender, EventArgs e) => Click?.Invoke(this, EventArgs.Empty);

        private void OnItemViewLongClick(object sender, EventArgs e) => LongClick?.Invoke(this, EventArgs.Empty);

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        /// <summary>
        /// This is empty in this stub. In MvvmCross a recycled holder sets its DataContext to null,
        /// so its bindings let go of the item it last showed.
        /// </summary>
        public virtual void OnViewRecycled()
        {
        }
    }

    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        IMvxTemplateSelector ItemTemplateSelector { get; set; }
        ICommand ItemClick { get; set; }
        ICommand ItemLongClick { get; set; }
        object GetItem(int viewPosition);
    }

    /// <summary>
    /// An adapter over ItemsSource that follows its collection changes; each view holder gets the
    /// layout its template selector names, inflated with its own binding context whose DataContext
    /// is the item.
    /// </summary>
    public class MvxRecyclerAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter, IMvxRecyclerAdapter
    {
        private IEnumerable _itemsSource;
        private IDisposable _subscription;
        private IMvxTemplateSelector _itemTemplateSelector = new MvxDefaultTemplateSelector();

        public MvxRecyclerAdapter() : this(null)
        {
        }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
        }

        protected MvxRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected IMvxAndroidBindingContext BindingContext { get; }

        public ICommand ItemClick { get; set; }

        public ICommand ItemLongClick { get; set; }

        [MvxSetToNullAfterBinding]
        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        public virtual IMvxTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector;
            set
            {
                if (ReferenceEquals(_itemTemplateSelector, value))
                    return;
                _itemTemplateSelector = value ?? new MvxDefaultTemplateSelector();
                if (_itemsSource != null)
                    NotifyDataSetChanged();
            }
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

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged(e);

        /// <summary>
        /// This stub answers every collection change with a full NotifyDataSetChanged. MvvmCross
        /// instead switches on the change's action and issues the matching item-range inserted,
        /// changed, removed or moved notices, and keeps the full refresh for Reset.
        /// </summary>
        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int ItemCount => _itemsSource.Count();

        public virtual object GetItem(int viewPosition) => _itemsSource.ElementAt(viewPosition);

        public override int GetItemViewType(int position) => ItemTemplateSelector.GetItemViewType(GetItem(position));

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext?.LayoutInflaterHolder
                ?? new MvvmCross.Platforms.Android.Views.MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(parent.Context)));
            var viewHolder = new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext);
            viewHolder.Click += OnItemViewClick;
            viewHolder.LongClick += OnItemViewLongClick;
            return viewHolder;
        }

        /// <summary>Runs ItemClick with the clicked holder's item.</summary>
        protected virtual void OnItemViewClick(object sender, EventArgs e) => ExecuteCommandOnItem(ItemClick, (sender as IMvxRecyclerViewHolder)?.DataContext);

        /// <summary>Runs ItemLongClick with the long-clicked holder's item.</summary>
        protected virtual void OnItemViewLongClick(object sender, EventArgs e) => ExecuteCommandOnItem(ItemLongClick, (sender as IMvxRecyclerViewHolder)?.DataContext);

        protected virtual void ExecuteCommandOnItem(ICommand command, object itemDataContext)
        {
            if (command != null && itemDataContext != null && command.CanExecute(itemDataContext))
                command.Execute(itemDataContext);
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var layoutId = ItemTemplateSelector.GetItemLayoutId(viewType);
            return bindingContext.BindingInflate(layoutId, parent, false);
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var item = GetItem(position);
            if (holder is IMvxRecyclerViewHolder viewHolder)
            {
                viewHolder.DataContext = item;
            }
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            base.OnViewAttachedToWindow(holder);
            (holder as IMvxRecyclerViewHolder)?.OnAttachedToWindow();
        }

        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            (holder as IMvxRecyclerViewHolder)?.OnDetachedFromWindow();
            base.OnViewDetachedFromWindow(holder);
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            (holder as IMvxRecyclerViewHolder)?.OnViewRecycled();
            base.OnViewRecycled(holder);
        }
    }

    /// <summary>A RecyclerView with an MvxRecyclerAdapter: ItemsSource, ItemTemplateId or ItemTemplateSelector, ItemClick.</summary>
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context) : this(context, null)
        {
        }

        public MvxRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0, new MvxRecyclerAdapter())
        {
        }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs, defStyle, new MvxRecyclerAdapter())
        {
        }

        public MvxRecyclerView(Context context, IAttributeSet attrs, int defStyle, IMvxRecyclerAdapter adapter) : base(context, attrs, defStyle)
        {
            if (adapter == null)
                return;
            if (GetLayoutManager() == null)
                SetLayoutManager(new MvxGuardedLinearLayoutManager(context));
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            // This stub reads only the item template id attribute. MvvmCross builds the selector
            // from the view's attributes, which may also name a template selector class.
            adapter.ItemTemplateSelector = new MvxDefaultTemplateSelector(itemTemplateId);
            Adapter = adapter;
        }

        protected MvxRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new IMvxRecyclerAdapter Adapter
        {
            get => base.GetAdapter() as IMvxRecyclerAdapter;
            set
            {
                var existing = Adapter;
                if (ReferenceEquals(existing, value))
                    return;
                if (existing != null && value != null)
                {
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemTemplateSelector = existing.ItemTemplateSelector;
                    value.ItemClick = existing.ItemClick;
                    value.ItemLongClick = existing.ItemLongClick;
                }
                SetAdapter(value as AndroidX.RecyclerView.Widget.RecyclerView.Adapter);
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateSelector?.ItemTemplateId ?? 0;
            set
            {
                if (Adapter.ItemTemplateSelector is MvxDefaultTemplateSelector selector)
                    selector.ItemTemplateId = value;
                else
                    Adapter.ItemTemplateSelector = new MvxDefaultTemplateSelector(value);
                if (Adapter.ItemsSource != null)
                    (Adapter as AndroidX.RecyclerView.Widget.RecyclerView.Adapter)?.NotifyDataSetChanged();
            }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => Adapter?.ItemTemplateSelector;
            set => Adapter.ItemTemplateSelector = value;
        }

        public ICommand ItemClick
        {
            get => Adapter?.ItemClick;
            set => Adapter.ItemClick = value;
        }

        public ICommand ItemLongClick
        {
            get => Adapter?.ItemLongClick;
            set => Adapter.ItemLongClick = value;
        }
    }

    /// <summary>
    /// This adds nothing to LinearLayoutManager in this stub. The MvvmCross class overrides
    /// OnLayoutChildren to catch the IndexOutOfBoundsException that a layout pass can throw while
    /// the data set is changing.
    /// </summary>
    public class MvxGuardedLinearLayoutManager : LinearLayoutManager
    {
        public MvxGuardedLinearLayoutManager(Context context) : base(context)
        {
        }

        protected MvxGuardedLinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>
    /// Like the linear one, this stub adds nothing to GridLayoutManager. MvvmCross guards
    /// OnLayoutChildren against IndexOutOfBoundsException.
    /// </summary>
    public class MvxGuardedGridLayoutManager : GridLayoutManager
    {
        public MvxGuardedGridLayoutManager(Context context, int spanCount) : base(context, spanCount)
        {
        }

        protected MvxGuardedGridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
