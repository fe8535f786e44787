// Stand-in for MvvmCross: bindable list views, spinners, linear layouts and frame controls.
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
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>A list view over an MvxAdapter; ItemClick and ItemLongClick run a command with the clicked item.</summary>
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context))
        {
        }

        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                Adapter = adapter;
                if (itemTemplateId != 0)
                    adapter.ItemTemplateId = itemTemplateId;
            }
            base.ItemClick += OnItemClick;
            base.ItemLongClick += OnItemLongClick;
        }

        protected MvxListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set
            {
                var existing = Adapter;
                if (ReferenceEquals(existing, value))
                    return;
                if (existing != null && value != null)
                {
                    value.ItemsSource = existing.ItemsSource;
                    value.ItemTemplateId = existing.ItemTemplateId;
                }
                base.Adapter = value as IListAdapter;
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
            get => Adapter?.ItemTemplateId ?? 0;
            set => Adapter.ItemTemplateId = value;
        }

        public new ICommand ItemClick { get; set; }

        public new ICommand ItemLongClick { get; set; }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e) => Execute(ItemClick, e.Position);

        private void OnItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            e.Handled = ItemLongClick != null;
            Execute(ItemLongClick, e.Position);
        }

        protected virtual void Execute(ICommand command, int position)
        {
            if (command == null || Adapter == null || position < 0 || position >= Adapter.Count)
                return;
            var item = Adapter.GetRawItem(position);
            if (command.CanExecute(item))
                command.Execute(item);
        }
    }

    /// <summary>A linear layout whose children are the adapter's views of ItemsSource, rebuilt on every change.</summary>
    public class MvxLinearLayout : LinearLayout, IMvxWithChangeAdapter
    {
        private IMvxAdapterWithChangedEvent _adapter;

        public MvxLinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapterWithChangedEvent(context))
        {
        }

        /// <summary>
        /// This stub never subscribes to ChildViewRemoved. MvvmCross's MvxLinearLayout does, and it
        /// clears the bindings of each removed child that owns a binding context.
        /// </summary>
        public MvxLinearLayout(Context context, IAttributeSet attrs, IMvxAdapterWithChangedEvent adapter) : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                Adapter = adapter;
                Adapter.ItemTemplateId = itemTemplateId;
            }
        }

        protected MvxLinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IMvxAdapterWithChangedEvent Adapter
        {
            get => _adapter;
            set
            {
                if (ReferenceEquals(_adapter, value))
                    return;
                if (_adapter != null)
                {
                    _adapter.DataSetChanged -= AdapterOnDataSetChanged;
                    if (value != null)
                    {
                        value.ItemsSource = _adapter.ItemsSource;
                        value.ItemTemplateId = _adapter.ItemTemplateId;
                    }
                }
                _adapter = value;
                if (_adapter != null)
                    _adapter.DataSetChanged += AdapterOnDataSetChanged;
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
            get => Adapter?.ItemTemplateId ?? 0;
            set => Adapter.ItemTemplateId = value;
        }

        public ICommand ItemClick { get; set; }

        public void AdapterOnDataSetChanged(object sender, NotifyCollectionChangedEventArgs eventArgs) =>
            this.UpdateDataSetFromChange(sender, eventArgs);
    }

    public class MvxAdapterWithChangedEvent : MvxAdapter, IMvxAdapterWithChangedEvent
    {
        public MvxAdapterWithChangedEvent(Context context) : base(context)
        {
        }

        public MvxAdapterWithChangedEvent(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

    }

    /// <summary>
    /// A frame layout with its own binding context; with a template id it inflates that layout
    /// into itself, bound to its DataContext.
    /// </summary>
    public class MvxFrameControl : FrameLayout, IMvxBindingContextOwner
    {
        public MvxFrameControl(Context context, IAttributeSet attrs) : this(0, context, attrs)
        {
        }

        public MvxFrameControl(int templateId, Context context, IAttributeSet attrs) : base(context, attrs)
        {
            BindingContext = new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)));
            if (templateId != 0)
                Content = ((IMvxAndroidBindingContext)BindingContext).BindingInflate(templateId, this, true);
        }

        protected MvxFrameControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected View Content { get; }

        public IMvxBindingContext BindingContext { get; set; }

        [MvxSetToNullAfterBinding]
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
}
