/*
 * Hosts a gain control that fills a frame layout, with a message label overlaid on top, and binds
 * both to a gain view model. The control is bound to the whole view model and the label to its
 * satisfy label model. The view model's in-progress flag drives SatisfyVisible, which dims the
 * control and shows the label while true.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.FineTuning;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls.GainControl
{
    [Register("GainControlHost")]
    public class GainControlHost : FrameLayoutBase<GainControlHost, GainViewModel>
    {
        private GainControl gainControl;

        LabelControl satisfyMessage;

        bool satisfyVisible;

        #region Constructors
        public GainControlHost(Context context)
            : base(context)
        {
            Initialize();
        }

        public GainControlHost(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public GainControlHost(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        public GainControl GainControl
        {
            get
            {
                return gainControl;
            }
        }

        private void Initialize()
        {
            CreateUI();
        }

        private void CreateUI()
        {
            this.AddView(gainControl = new GainControl(Context), new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            // Added second, so it draws above the gain control; it also fills the whole host.
            this.AddView(satisfyMessage = new LabelControl(Context), new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            // 10 dp is converted to pixels, and the label gets twice that horizontally and once
            // vertically, e.g. 20 px and 10 px at density 1.
            int padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, this.Resources.DisplayMetrics);
            satisfyMessage.SetPadding(2 * padding, padding, 2 * padding, padding);
            satisfyMessage.SetMaxLines(10);

            // Set to invisible rather than gone, so it keeps its laid-out size while hidden.
            satisfyMessage.Visibility = ViewStates.Invisible;
            satisfyMessage.Gravity = GravityFlags.Center;
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GainControlHost, GainViewModel> set)
        {
            // The gain control receives the whole view model as its data context.
            set.Bind(gainControl).For(m => m.DataContext).To(mn => mn);
            set.Bind(satisfyMessage).For(m => m.DataContext).To(mn => mn.SatisfyLabelModel);
            // Binds this host's own SatisfyVisible property to the view model flag under the name
            // the view model uses.
            set.Bind().For(m => m.SatisfyVisible).To(mn => mn.SatifyInProgressVisible);
        }

        public bool SatisfyVisible
        {
            get { return satisfyVisible; }
            set
            {
                // Only a real change touches the children, so repeated binding updates with the
                // same value do nothing.
                if (satisfyVisible != value)
                {
                    satisfyVisible = value;

                    if (satisfyVisible)
                    {
                        // 40% opacity dims the control behind the message while the message is
                        // shown.
                        gainControl.Alpha = 0.4f;
                        satisfyMessage.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        gainControl.Alpha = 1.0f;
                        satisfyMessage.Visibility = ViewStates.Invisible;
                    }
                }
            }
        }
    }
}
