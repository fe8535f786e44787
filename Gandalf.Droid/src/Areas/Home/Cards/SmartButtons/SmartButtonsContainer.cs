/*
 * Lays out one SmartButtonItemView per view model in ItemsSource as an equal-width row. Assigning
 * ItemsSource replaces a weak collection-changed subscription and rebuilds the buttons. Every
 * change event after that rebuilds them all again. A rebuild detaches, unbinds and disposes the
 * old children before creating new ones, each with a placement and its item as data context.
 * Measure and layout split the width evenly and leave a 1 dp gap at the top and after each button.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Home;
using MvvmCross.WeakSubscription;

namespace Gandalf.Droid.Areas.Home.Cards.SmartButtons
{
    public class SmartButtonsContainer : LinearLayout
    {
        private int _dividerWidth;
        private ObservableCollection<SmartButtonViewModel> _itemsSource;
        private MvxNotifyCollectionChangedEventSubscription _listSubscriber;

        public SmartButtonsContainer(Context context) : base(context)
        {
            Initialize();
        }

        public SmartButtonsContainer(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SmartButtonsContainer(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            _dividerWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, Context.Resources.DisplayMetrics);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The spec sizes are used whatever their mode, so the row takes exactly the size it is
            // offered.
            var height = MeasureSpec.GetSize(heightMeasureSpec);
            var width = MeasureSpec.GetSize(widthMeasureSpec);

            //Measure Width
            if (ChildCount > 0)
            {
                // Integer division drops the remainder. For example, 1000 px across 3 buttons
                // gives 333 px each and leaves 1 px unused at the right.
                var childWidth = width / ChildCount;

                for (int i = 0; i < ChildCount; i++)
                {
                    GetChildAt(i).Measure(MeasureSpec.MakeMeasureSpec(childWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                }
            }

            //must call this to set view width and height
            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if(ChildCount > 0)
            {
                // Children are measured again here with the current Height before being
                // positioned.
                var childWidth = Width / ChildCount;

                for (int i = 0; i < ChildCount; i++)
                {
                    View child = GetChildAt(i);
                    child.Measure(MeasureSpec.MakeMeasureSpec(childWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(Height, MeasureSpecMode.Exactly));
                    // Each child starts at its slot, begins 1 dp below the top, and ends 1 dp
                    // short of the next slot. With 360 px slots and a 2 px divider, the second
                    // child spans 360 to 718.
                    child.Layout(childWidth * i, _dividerWidth, childWidth * i + childWidth-_dividerWidth, Height);
                }
            }
        }

        private void SetSmartButtonPlacement(SmartButtonItemView smartButton, int position)
        {
            // Same rule as the adapter: position 0 is Left even when it is also the last item.
            if(position == 0)
            {
                smartButton.PlacementEnum = SmartButtonItemView.Placement.Left;
                return;
            }

            if (position + 1 == ItemsSource.Count)
            {
                smartButton.PlacementEnum = SmartButtonItemView.Placement.Right;
                return;
            }

            smartButton.PlacementEnum = SmartButtonItemView.Placement.Center;
        }

        /// <summary>
        /// Receives the list from the ItemsSource setter. The old subscription is disposed first,
        /// so the previous collection no longer triggers rebuilds. A null list leaves no
        /// subscription and clears all buttons.
        /// </summary>
        private void ConfigureBindingAndEvents(ObservableCollection<SmartButtonViewModel> buttonList)
        {
            if(_listSubscriber != null)
            {
                _listSubscriber.Dispose();
                _listSubscriber = null;
            }
            if (buttonList != null)
            {
                _listSubscriber = buttonList.WeakSubscribe(OnButtonsCollectionChanged);
            }
            BindButtonList();
        }

        private void OnButtonsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change, whether an add, remove, move or reset, rebuilds the whole row rather
            // than adjusting single buttons.
            BindButtonList();
        }

        private void BindButtonList()
        {
            RemoveButtons();

            if (ItemsSource == null)
                return;

            int count = 0;
            foreach (var item in ItemsSource)
            {
                // The Context constructor has already bound this view. Placement is set before the
                // first layout pass, when the background bitmaps are built.
                var smartButton = new SmartButtonItemView(Context);
                AddView(smartButton);
                SetSmartButtonPlacement(smartButton, count);
                smartButton.DataContext = item;
                ++count;
            }
        }

        private void RemoveButtons()
        {
            // Removes child 0 repeatedly until none are left, so removal never skips a view as the
            // indices shift.
            while(0 < ChildCount)
            {
                View childView =  GetChildAt(0);
                RemoveView(childView);
                if (childView is SmartButtonItemView smartButtonItemView)
                {
                    // Dropping the data context before Dispose detaches the view from its view
                    // model while the view is still usable.
                    smartButtonItemView.DataContext = null;
                }
                childView.Background = null;
                childView.Dispose();
            }
        }

        public ObservableCollection<SmartButtonViewModel> ItemsSource
        {
            get => _itemsSource;
            set => this.SetProperty(ref _itemsSource, value, ConfigureBindingAndEvents);
        }
    }
}
