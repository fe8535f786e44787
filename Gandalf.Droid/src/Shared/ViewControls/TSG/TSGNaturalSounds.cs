/*
 * A vertical layout that turns a bound collection of TSGButtonViewModel items into a grid of
 * TSGButton rows, with a bound number of columns per row. Replacing the collection, changing it,
 * or changing the column count all trigger a full rebuild that removes every child and creates new
 * buttons. The current collection is watched through a weak MvvmCross subscription, which is
 * disposed whenever another collection is assigned. Each new button receives its item as its
 * DataContext, and the button's own bindings do the rest.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.Views;
using Android.Widget;
using CyveZo.XPlatform.Model.DB;
using Gandalf.ViewModels.FineTuning;
using Gandalf.Shared.Diagnostics;
using Gandalf.Droid.Shared.ViewControls.Base;
using MvvmCross.Binding.BindingContext;
using Gandalf.Shared.Cloud;
using Orientation = Android.Widget.Orientation;
using MvvmCross.WeakSubscription;
using Gandalf.Droid.Extensions;


namespace Gandalf.Droid.Shared.ViewControls.TSG
{
    [Register("TSGNaturalSounds")]
    public class TSGNaturalSounds : LinearLayoutBase<TSGNaturalSounds, TSGNaturalSoundsViewModel>
    {
        /// <summary>
        /// Every change to this collection rebuilds all child views, not just the affected buttons.
        /// </summary>
        private ObservableCollection<TSGButtonViewModel> buttons;
        private int columnCount = 3;
        /// <summary>
        /// The subscription to the current collection. It is replaced each time Buttons is set to a
        /// different instance.
        /// </summary>
        private MvxNotifyCollectionChangedEventSubscription weakButtonCollectionListener;

        public TSGNaturalSounds(Context context) : base(context)
        {
            Initialize();
        }

        public TSGNaturalSounds(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public TSGNaturalSounds(Context context, IAttributeSet attrs, [global::Android.Runtime.GeneratedEnum] int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            Orientation = Orientation.Vertical;
            SetClipChildren(false);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<TSGNaturalSounds, TSGNaturalSoundsViewModel> set)
        {
            set.Bind(this).For(v => v.Buttons).To(m => m.Buttons);
            set.Bind(this).For(v => v.ColumnCount).To(m => m.ColumnCount);
        }

        /// <summary>
        /// The old subscription is disposed before the new collection is stored, so changes to a
        /// replaced collection no longer rebuild this view. Setting null clears the grid.
        /// </summary>
        public ObservableCollection<TSGButtonViewModel> Buttons
        {
            get => buttons;
            set
            {
                if (buttons != value)
                {
                    if (weakButtonCollectionListener != null)
                    {
                        weakButtonCollectionListener.Dispose();
                        weakButtonCollectionListener = null;
                    }

                    buttons = value;
                    if (buttons != null)
                    {
                        weakButtonCollectionListener = buttons.WeakSubscribe(ButtonCollectionChanged);
                    }

                    CreateButtons();
                }
            }
        }

        /// <summary>
        /// Values below 3 are raised to 3, so a bound 2 becomes 3 while 4 is kept. A rebuild
        /// happens only when the clamped value differs.
        /// </summary>
        public int ColumnCount
        {
            get => columnCount;
            set
            {
                value = Math.Max(3, value);
                if (columnCount != value)
                {
                    columnCount = value;
                    CreateButtons();
                }
            }
        }

        private void ButtonCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CreateButtons();
        }

        /// <summary>
        /// All child rows are removed first, so an empty or null collection leaves the layout
        /// empty.
        /// </summary>
        private void CreateButtons()
        {
            RemoveAllViews();
            if (buttons != null && buttons.Count > 0)
            {
                CreateAndPlaceButtons();
            }
        }

        private void CreateAndPlaceButtons()
        {
            SetClipChildren(false);

            Orientation = Orientation.Vertical;
            LayoutParams verticalParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            // Zero width with weight 1 splits each row equally among that row's own buttons. A
            // short last row therefore gets wider buttons: with 7 items and 3 columns, the rows
            // hold 3, 3 and 1, and the single button fills its row.
            LayoutParams rowParams = new LinearLayout.LayoutParams(0, LayoutParams.MatchParent);

            // Every button gets a margin of Context.GetPxValue(4) on each side.
            int margin = Context.GetPxValue(4);
            rowParams.SetMargins(margin, margin, margin, margin);
            rowParams.Weight = 1;

            verticalParams.SetMargins(0, 0, 0, 0);

            TSGButton[] buttonViews = new TSGButton[buttons.Count];
            LinearLayout horizontalLayout = null;
            for (int i = 0; i < buttons.Count; i++)
            {
                // A new horizontal row starts at each index divisible by the column count, and the
                // following buttons go into it until the next row starts.
                if (i % columnCount == 0)
                {
                    // new row
                    horizontalLayout = new LinearLayout(Context);
                    horizontalLayout.Orientation = Orientation.Horizontal;
                    horizontalLayout.SetClipChildren(false);
                    AddView(horizontalLayout, verticalParams);
                }

                buttonViews[i] = new TSGButton(Context);
                horizontalLayout.AddView(buttonViews[i], rowParams);
                // Assigning the item as DataContext activates the bindings the button declared in
                // its own SetupBindings.
                buttonViews[i].DataContext = buttons[i];
            }
        }
    }
}
