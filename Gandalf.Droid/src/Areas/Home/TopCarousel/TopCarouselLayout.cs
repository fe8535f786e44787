/*
 * Shows the top program carousel as a horizontal RecyclerView bound to a TopCarouselViewModel. A
 * fling moves the carousel by one item instead of scrolling freely. Initialize builds the layout
 * manager, the adapter and two separate binding contexts, and a delayed binding set links items,
 * clicks and nudging once a data context arrives. Setting DataContext hands the view model two
 * commands, so it can ask the view to scroll to a selected or a nudged item. A nudge scroll sets
 * _isNudging; when scrolling comes to rest, the flag is cleared and EvaluateNudging runs.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Gandalf.Droid.Areas.Home.Program;
using Gandalf.Droid.Extensions;
using Gandalf.Home.Program;
using Gandalf.Home.TopCarousel;
using Gandalf.ViewModels.Common;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.Commands;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Home.TopCarousel
{
    [Register("TopCarouselLayout")]
    public class TopCarouselLayout : MvxRecyclerView, IMvxBindingContextOwner
    {
        private bool _isNudging;
        /// <summary>
        /// Limits TouchDown to one call per gesture, however many move events arrive.
        /// </summary>
        private bool _isMoving;
        private TopCarouselLayoutManager _layoutManager;
        protected readonly Paint BorderPaint = new Paint();
       
        public TopCarouselLayout(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            BorderPaint.SetStyle(Paint.Style.Fill);
            BorderPaint.StrokeWidth = Context.GetPxValue(1);
            BorderPaint.AntiAlias = true;

            // Orientation 0 is horizontal in LinearLayoutManager.
            _layoutManager = new TopCarouselLayoutManager(Context, orientation: 0, reverseLayout: false);
          
            SetLayoutManager(_layoutManager);
            SetBackgroundColor(SharedThemeManager.DarkTheme.Background2.ToDroidColor());
            ItemTemplateId = Resource.Layout.home_topcarouseltemplate;
            // Create the adapter.
            var itemBindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
            // The adapter gets the layout manager so it can find attached item views and resize
            // them.
            Adapter = new TopCarouselAdapter(itemBindingContext, GetLayoutManager());

            // New binding context for the rest of bindings
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            SelectionChangedCommand = new MvxCommand<ProgramItemViewModel>(ProgramSelected);
            SelectionMovedCommand = new MvxCommand<ProgramItemViewModel>(ScrollToNudgingPosition);

            // Runs once a data context is set; FirstTimeScroll comes after Apply so ItemsSource
            // already holds the bound items when it is searched.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<TopCarouselLayout, TopCarouselViewModel>();
                set.Bind().For(v => v.ItemsSource).To(vm => vm.Items);
                set.Bind().For(v => v.ItemClick).To(vm => vm.SelectProgramItemCommand);
                set.Bind().For(v => v.EvaluateNudging).To(vm => vm.EvaluateTopNudging);
                set.Apply();
                FirstTimeScroll();
            });

        }

        /// <summary>
        /// ViewModel is read on every first Move and every Up, so a TopCarouselViewModel data
        /// context is expected before the carousel is touched.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Move && !_isMoving)
            {
                // Carousel start moving 
                _isMoving = true;
                ViewModel.TouchDown.Execute(null);

            }
            else if (e.Action == MotionEventActions.Up)
            {
                // Carousel stop moving
                ViewModel.TouchUp.Execute(null);
                _isMoving = false;
            }
            return base.OnTouchEvent(e);
        }

        public override bool Fling(int velocityX, int velocityY)
        {
            // The velocity only chooses the direction; the carousel moves one item, and returning
            // true skips the native fling.
            StepScroll(velocityX);
            return true;
        }

        private void StepScroll(int velocityX)
        {
            if (velocityX > 0)
            {
                // left fling. go to next position
                var view = _layoutManager.FindViewByPosition(_layoutManager.FindFirstVisibleItemPosition() + 1);
                if (view == null)
                {
                    return;
                }
                // Scrolling by the next item's Left brings that item flush with the carousel's
                // left edge.
                SmoothScrollBy(view.Left, 0);
            }
            else
            {
                // right fling. Go to previous position
                var view = _layoutManager.FindViewByPosition(_layoutManager.FindFirstVisibleItemPosition());
                if (view == null)
                {
                    return;
                }
                // If the first visible item is already flush (Left 0), the carousel goes back one
                // full item width; if the item is partly cut off, for example Left = -80,
                // scrolling by -80 brings it fully into view.
                var distance = view.Left == 0 ? -view.Width : view.Left;
                SmoothScrollBy(distance, 0);
            }
        }

        public void FirstTimeScroll()
        {
            // Jumps without animation to the selected item; with nothing selected, no scroll
            // happens.
            var selectedModel = ViewModel.Items.FirstOrDefault(x => x.Selected);

            if (selectedModel is not null)
            {
                var index = 0;
                // An item missing from ItemsSource leaves index equal to the count, which the
                // clamp below turns into the last position.
                foreach (var item in ItemsSource)
                {
                    if (item == selectedModel)
                    {
                        break;
                    }
                    index++;
                }

                var target = SafeTargetPosition(index, ItemsSource.Count());
                if (target < 0)
                {
                    return;
                }

                // Positions 0 to 3 are at or below 4.36 - 1 = 3.36 and already show on the first
                // screen.
                if (target <= TopCarouselAdapter.VisibleElements - 1) // e.g 4.36 top carousel visible elements
                {
                    return;
                }

                ScrollToPosition(target);
            }
        }


        public void ScrollToNudgingPosition(ProgramItemViewModel item)
        {
            var index = 0;
            var itemIsInCarousel = false;

            foreach (var innerItem in ItemsSource)
            {
                if (innerItem == item)
                {
                    itemIsInCarousel = true;
                    break;
                }
                index++;
            }

            // Unlike the other lookups, an item absent from the carousel causes no scroll at all.
            if (!itemIsInCarousel) return;

            var target = SafeTargetPosition(index, ItemsSource.Count());
            if (target < 0)
            {
                return;
            }

            // When no scroll is needed, _isNudging stays unset, so OnScrollStateChanged does not
            // run EvaluateNudging for this call.
            if (IsPositionCompletelyVisible(target))
            {
                return;
            }

            // Set before the scroll starts, so the idle state that ends this scroll triggers
            // EvaluateNudging.
            _isNudging = true;
            SmoothScrollToPosition(target);
        }

        public override void OnScrollStateChanged(int state)
        {
            base.OnScrollStateChanged(state);
            if (state == RecyclerView.ScrollStateIdle)
            {
                // Idle states after user scrolls or step scrolls do nothing, because only a nudge
                // scroll sets the flag.
                if (_isNudging)
                {
                    _isNudging = false;
                    // Continue Nudging
                    EvaluateNudging.Execute();
                }
            }
        }

        private void ProgramSelected(ProgramItemViewModel model)
        {
            if (ItemsSource is null || model is null)
            {
                return;
            }

            if (IsAutoProgram(model.ProgramInformation))
            {
                // Don't scroll when select auto programs 5, 10 and 9
                return;
            }

            var index = 0;
            foreach (var item in ItemsSource)
            {
                if (item == model)
                {
                    break;
                }
                index++;
            }

            var target = SafeTargetPosition(index, ItemsSource.Count());
            if (target < 0)
            {
                return;
            }

            if (IsPositionCompletelyVisible(target))
            {
                return;
            }

            // A selection that arrives while the user drags, a fling settles or another smooth
            // scroll runs does not start a second scroll.
            if (GetLayoutManager() is TopCarouselLayoutManager layoutManager && !layoutManager.IsSmoothScrolling && ScrollState == RecyclerView.ScrollStateIdle)
            {
                SmoothScrollToPosition(target);
            }
        }

        private bool IsPositionCompletelyVisible(int newPosition)
        {
            var layoutManager = GetLayoutManager() as TopCarouselLayoutManager;
            // When no item is completely visible, both finders return -1, and since the target is
            // never negative here, the result is false.
            if (newPosition >= layoutManager.FindFirstCompletelyVisibleItemPosition() &&
                newPosition <= layoutManager.FindLastCompletelyVisibleItemPosition())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clamps into 0..count-1: with 5 items, 7 becomes 4 and -2 becomes 0; with 0 items every
        /// position gives -1, which callers treat as nothing to scroll to.
        /// </summary>
        private int SafeTargetPosition(int position, int count)
        {
            if (position < 0)
            {
                return 0;
            }

            if (position >= count)
            {
                return count - 1;
            }

            return position;
        }

        private bool IsAutoProgram(ProgramInformation pi)
        {
            if (pi is null)
            {
                return false;
            }

            return pi.Index == 5 || pi.Index == 10 || pi.Index == 9;
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            // Drawn after the children so the bottom divider line sits on top of them; the color
            // is read from the theme on each draw.
            base.DispatchDraw(canvas);
            BorderPaint.Color = SharedThemeManager.DarkTheme.Divider.ToDroidColor();
            canvas.DrawLine(0, MeasuredHeight, Width, MeasuredHeight, BorderPaint);
        }

        public ICommand SelectionChangedCommand { get; internal set; }
        public MvxCommand<ProgramItemViewModel> SelectionMovedCommand { get; set; }
        public MvxCommand EvaluateNudging { get; set; }

        public IMvxBindingContext BindingContext { get; set; }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the bindings made through this view's context, including the delayed set
                // from Initialize.
                BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get { return BindingContext.DataContext; }
            set
            {
                BindingContext.DataContext = value;
                // The commands are created in Initialize, so they are ready whenever a view model
                // is assigned.
                if (ViewModel != null)
                {
                    ViewModel.MovedChanged = SelectionMovedCommand;
                    ViewModel.SelectionChanged = SelectionChangedCommand;
                }
            }
        }

        protected TopCarouselViewModel ViewModel => DataContext as TopCarouselViewModel;
    }
}
