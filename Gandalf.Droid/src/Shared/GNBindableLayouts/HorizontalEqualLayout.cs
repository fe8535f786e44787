/*
 * Places one child view per bound item side by side, gives each child an equal share of the
 * available width, and draws a vertical divider line between neighbours. Children come from an
 * adapter whose DataSetChanged event is passed to the MvvmCross UpdateDataSetFromChange helper,
 * while ItemsSource and ItemTemplateId live on the adapter itself. OnMeasure fixes each child's
 * width and height, OnLayout places children at the same column offsets, and OnDraw reuses those
 * offsets for the dividers. Removed children have their bindings cleared, and clicks go to an
 * optional ItemClick command.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

using Gandalf.Droid.Areas.Home.TopCarousel;
using Gandalf.Droid.Shared.Factories;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Shared.GNBindableLayouts
{
    [Register("gandalf.droid.shared.gnbindablelayouts.HorizontalEqualLayout")]
    public class HorizontalEqualLayout : ViewGroup, IMvxWithChangeAdapter
    {
        readonly Paint DividerPaint = new();

        private IMvxAdapterWithChangedEvent _adapter;

        /// <summary>
        /// Builds a PureViewAdapter with its own binding context and inflater, so the layout works
        /// without a supplied adapter.
        /// </summary>
        public HorizontalEqualLayout(Context context)
            : this(context, null, new PureViewAdapter(context, new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)))))
        {
            DividerPaint.SetupBorderPaint(1);
        }

        public HorizontalEqualLayout(Context context, IAttributeSet? attrs)
            : this(context, attrs, new PureViewAdapter(context, new MvxAndroidBindingContext(context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(context)))))
        {
            DividerPaint.SetupBorderPaint(1);
        }

        public HorizontalEqualLayout(Context context, IAttributeSet attrs, IMvxAdapterWithChangedEvent adapter)
            : base(context, attrs)
        {
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            if (adapter != null)
            {
                Adapter = adapter;
                Adapter.ItemTemplateId = itemTemplateId;
            }
            base.ChildViewRemoved += OnChildViewRemoved;
            DividerPaint.SetupBorderPaint(1);
            // ViewGroups skip OnDraw by default; turning that off is what lets the divider lines
            // be drawn.
            SetWillNotDraw(false);
        }

        /// <summary>
        /// Wraps an existing Java object; no adapter is created here, so ItemsSource and
        /// ItemTemplateId need one assigned first.
        /// </summary>
        protected HorizontalEqualLayout(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
        {
            DividerPaint.SetupBorderPaint(1);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Only the sizes of the specs are used and their modes are ignored, so under a
            // wrap-content parent the full offered size is still handed out.
            int measuredHeight = MeasureSpec.GetSize(heightMeasureSpec);
            int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);

            int height = 0;

            if (ChildCount > 0)
            {
                // Integer division: 1000 px across 3 children gives 333 px each, leaving 1 px
                // unused at the right edge.
                int width = measuredWidth / ChildCount;

                for (int i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);

                    MeasureSpecMode mode;
                    int childHeight = measuredHeight;

                    // -1 is MATCH_PARENT, so the child gets exactly the offered height; -2 is
                    // WRAP_CONTENT, so the child picks its own height; any other value is a fixed
                    // size in pixels.
                    if (child.LayoutParameters.Height == -1)
                    {
                        mode = MeasureSpecMode.Exactly;
                    }
                    else if (child.LayoutParameters.Height == -2)
                    {
                        mode = MeasureSpecMode.Unspecified;
                    }
                    else
                    {
                        mode = MeasureSpecMode.Exactly;
                        childHeight = child.LayoutParameters.Height;
                    }

                    child.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(childHeight, mode));
                    // Overwritten on each pass, so the layout takes the height of the last child;
                    // with no children it measures 0 tall.
                    height = child.MeasuredHeight;
                }
            }

            SetMeasuredDimension(measuredWidth, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (ChildCount == 0)
                return;

            // Uses the same integer width as OnMeasure, so with 333 px slots three children occupy
            // 0-333, 333-666 and 666-999, each stretched to the layout's full measured height.
            int width = MeasuredWidth / ChildCount;

            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                child.Layout(i * width, 0, i * width + width, MeasuredHeight);
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.DispatchDraw(canvas);

            // Dividers need at least two children, and there is one fewer divider than children,
            // at x = (i+1)*width: for three children across 1000 px, that is 333 and 666.
            if (ChildCount > 1)
            {
                int width = MeasuredWidth / ChildCount;
                for (int i = 0; i < ChildCount - 1; i++)
                {
                    // The paint colour is refreshed from DividerColor on every draw, so changing
                    // the property shows on the next redraw.
                    DividerPaint.Color = this.DividerColor;
                    canvas.DrawLine((i * width) + width, 0, (i * width) + width, MeasuredHeight, DividerPaint);

                }
            }
        }

        public void AdapterOnDataSetChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            this.UpdateDataSetFromChange(sender, eventArgs);
        }

        protected void OnChildViewRemoved(object sender, ViewGroup.ChildViewRemovedEventArgs childViewRemovedEventArgs)
        {
            if (childViewRemovedEventArgs.Child is not IMvxBindingContextOwner bindingOwner)
            {
                return;
            }

            // Clears the removed child's bindings so it stops tracking its item's view model.
            bindingOwner.ClearAllBindings();
        }

        public IMvxAdapterWithChangedEvent Adapter
        {
            get => _adapter;

            set
            {
                var previousAdapter = _adapter;

                // Reassigning the same adapter returns early, so the handler is not subscribed
                // twice.
                if (previousAdapter == value)
                {
                    return;
                }

                if (previousAdapter != null)
                {
                    previousAdapter.DataSetChanged -= AdapterOnDataSetChanged;
                    if (value != null)
                    {
                        // A replacement adapter inherits the previous items and template, so
                        // swapping adapters keeps the source of the displayed children.
                        value.ItemsSource = previousAdapter.ItemsSource;
                        value.ItemTemplateId = previousAdapter.ItemTemplateId;
                    }
                }

                _adapter = value;
                if (_adapter != null)
                {
                    _adapter.DataSetChanged += AdapterOnDataSetChanged;
                }
            }
        }

        public ICommand ItemClick { get; set; }

        public void OnItemClick(object item)
        {
            // Nothing happens when no command is set or when the command rejects the item.
            if (ItemClick != null && ItemClick.CanExecute(item))
                ItemClick.Execute(item);
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>The items source.</value>
        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter.ItemTemplateId;
            set => Adapter.ItemTemplateId = value;
        }

        public bool ShowDividers { get; set; }

        public Color DividerColor { get; set; }
    }
}
