/*
 * Hosts a horizontally centred CardsViewPager narrower than itself and forwards every touch to it,
 * so swipes starting in the side margins still move the pager. Each gesture is shifted by the
 * offset that puts its first point at the container's center, which keeps relative motion intact.
 * On release, a tap that starts and ends in the same margin becomes a cancel and scrolls the pager
 * by a card count based on its distance past the pager edge. The pager's items and selection are
 * bound to a CardsViewModel once a data context arrives.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Home;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Math = Java.Lang.Math;

namespace Gandalf.Droid.Areas.Home.Cards
{
    public class CardsContainer : FrameLayout, IMvxBindingContextOwner
    {
        private readonly Point Center = new Point();
        private readonly Point InitialTouch = new Point();

        public CardsContainer(Context context) : base(context)
        {
            Init();
        }

        public CardsContainer(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
            Init();
        }

        /// <summary>
        /// Init method
        /// </summary>
        private void Init()
        {
            this.SetClipChildren(false);

            this.CardsViewPager = this.InitAndAdd<CardsViewPager>();
            this.CardsViewPager.ItemTemplateId = Resource.Layout.cell_card;

            // The pager's width comes from GetPxValue(300) and it fills the height. Centering it
            // leaves equal side margins, which IsInNonTappableRegion measures.
            var layoutParams = new FrameLayout.LayoutParams(this.Context.GetPxValue(300), LayoutParams.MatchParent)
            {
                Gravity = GravityFlags.CenterHorizontal
            };
            this.CardsViewPager.LayoutParameters = layoutParams;
            this.CardsViewPager.OffscreenPageLimit = this.Resources.GetInteger(Resource.Integer.card_pager_offscreen_limit);

            SetupBind();
        }

        private void SetupBind()
        {
            BindingContext = new MvxAndroidBindingContext(Context,
                new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            this.DelayBind(() =>
            {
                // DelayBind runs this once a DataContext is available. It binds the pager's items,
                // selected card and user selection to the view model.
                var set = this.CreateBindingSet<CardsContainer, CardsViewModel>();

                set.Bind(this.CardsViewPager)
                    .For(v => v.ItemsSource)
                    .To(vm => vm.Cards);

                set.Bind(this.CardsViewPager)
                  .For(nameof(this.CardsViewPager.SelectedCard))
                  .To(nameof(CardsViewModel.SelectedIndex));

                set.Bind(this.CardsViewPager)
                .For(nameof(this.CardsViewPager.UserSelectedCard))
                .To(nameof(CardsViewModel.OnCardSelectedFreeFlow));

                set.Apply();
            });
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // Kept for OnTouchEvent, which moves each gesture's first point here.
            Center.X = w / 2;
            Center.Y = h / 2;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Example: in a 400x600 container the center is (200,300). A Down at (20,300) gets
            // offset (180,0) and reaches the pager at (200,300); a later Move at (60,300) arrives
            // as (240,300).
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    {
                        // Record initial touch
                        InitialTouch.X = (int)e.GetX();
                        InitialTouch.Y = (int)e.GetY();

                        // Center the touch
                        e.OffsetLocation(Center.X - InitialTouch.X, Center.Y - InitialTouch.Y);
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        // Runs before the offset, so the side-tap check sees the raw release
                        // point.
                        SideTapToChangeProgram(e);
                        e.OffsetLocation(Center.X - InitialTouch.X, Center.Y - InitialTouch.Y);
                        break;
                    }
                default:
                    {
                        // Handle all other touch event as they are
                        e.OffsetLocation(Center.X - InitialTouch.X, Center.Y - InitialTouch.Y);
                        break;
                    }
            }
            // Returning true consumes the Down, so the rest of the gesture keeps arriving here.
            this.CardsViewPager.DispatchTouchEvent(e);
            return true;
        }

        private void SideTapToChangeProgram(MotionEvent e)
        {
            // Only releases within the pager's vertical span count as side taps.
            if (e.GetY() >= this.CardsViewPager.Top && e.GetY() <= this.CardsViewPager.Bottom)
            {
                var direction = IsInNonTappableRegion(this.InitialTouch.X, e.GetX()); //swtiched it to the intial x to check for pressed the first area
                if (direction != 0)
                {
                    // The pager then receives this release as a cancelled gesture rather than an
                    // up.
                    e.Action = MotionEventActions.Cancel;
                    int target = this.CardsViewPager.CurrentItem + direction;
                    if (target != this.CardsViewPager.CurrentItem)
                    {
                        this.CardsViewPager.SlowScrollToCurrentItem(target);

                    }
                }
            }
        }

        /// <summary>
        /// Returns a signed card count: negative for the left margin, positive for the right, and 0
        /// unless the start and end points lie in the same margin. Example: width 1000 with a 600
        /// px pager gives 200 px margins. A tap at x 50 returns -ceil(150/600) = -1 and one at 950
        /// returns +1; only margins wider than the pager can yield 2.
        /// </summary>
        private int IsInNonTappableRegion(float oldX, float newX)
        {
            var targetWidth = this.CardsViewPager.Width;
            var width = this.Width;
            var delta = (width - targetWidth) / 2;
            if (oldX < delta && newX < delta)
            {
                return -(int)Math.Ceil((delta - newX) / targetWidth);
            }

            delta = (width + targetWidth) / 2;
            if (oldX > delta && newX > delta)
            {
                return (int)Math.Ceil((newX - delta) / targetWidth);

            }
            return 0;
        }

        public CardsViewPager CardsViewPager { get; private set; }

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            // Bindings are cleared only on an explicit dispose, not on the finalizer path.
            if (disposing)
            {
                BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        protected CardsViewModel ViewModel => DataContext as CardsViewModel;
    }
}
