/*
 * Shows a rounded, colored label for demo mode, with text, color, font style, background, corner
 * radius and hidden state all bound from DemoModeViewModel. Every constructor runs Initialize,
 * which makes one GradientDrawable the background and sets the starting padding. Later property
 * setters change that same drawable in place to update its color and corner radius. Binding the
 * whole view model to Vm attaches a long-press handler that opens the test pages on the current
 * activity.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using Android.Content.Res; 
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/DemoLabelView")]
    public class DemoLabelView : LabelBase<DemoLabelView, DemoModeViewModel>
    {
        private Color _backgroundColor;
        private int _padding;
        private int _cornerRadius;
        private bool _isHidden;

        /// <summary>
        /// One shared drawable; DemoBackgroundColor and CornerRadius both change this instance
        /// instead of replacing Background.
        /// </summary>
        private readonly GradientDrawable RoundRectBackground = new GradientDrawable();

        public DemoLabelView(Context context) : base(context)
        {
            Initialize();
        }

        public DemoLabelView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public DemoLabelView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            RoundRectBackground.SetShape(ShapeType.Rectangle);
            Background = RoundRectBackground;
            SetIncludeFontPadding(false);
            // v is the pixel value that GetPxValue returns for 1; if v is 3, the padding becomes
            // left 6, top 9, right 9, bottom 6.
            var v = Context.GetPxValue(1);
            SetPadding(v * 2, v * 3, v * 3, v * 2);
        }

        private void ShowTestPages(object sender, LongClickEventArgs e)
        {
            // A long press does nothing unless the current activity is a GNBaseActivity.
            if (!(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is GNBaseActivity activity))
            {
                return;
            }

            activity.ShowTestPages();
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<DemoLabelView, DemoModeViewModel> set)
        {
            set.Bind(this).For(t => t.Text).To(vm => vm.DemoLabel.Text.Text);
            set.Bind(this).For("TextColor").To(vm => vm.DemoLabel.CurrentColor);
            set.Bind(this).For("FontStyle").To(vm => vm.DemoLabel.FontStyle);
            set.Bind(this).For(t => t.DemoBackgroundColor).To(s => s.BackgroundColor);
            // The view model's radius goes through DpToIntPxValueConverter with this view's
            // Context before it reaches the drawable.
            set.Bind(this).For(t => t.CornerRadius).To(s => s.CornerRadius).WithConversion<DpToIntPxValueConverter>(Context);
            set.Bind(this).For(t => t.IsHidden).To(vm => vm.IsHidden);
            set.Bind(this).For(t => t.Vm).To(vm => vm);
        }

        public Color DemoBackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                RoundRectBackground.SetColor(_backgroundColor.ToArgb());
            }
        }

        public bool IsHidden
        {
            get => _isHidden;
            set
            {
                _isHidden = value;
                // Gone, not Invisible, so a hidden label also takes up no room in the layout.
                Visibility = _isHidden ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public int Padding
        {
            get => _padding;
            set
            {
                if (_padding == value) return;
                _padding = value;
                // Top padding is set to zero and the other three sides get half the value, using
                // integer division: 10 gives (5, 0, 5, 5) and 7 gives (3, 0, 3, 3).
                SetPadding(_padding / 2, 0, _padding / 2, _padding / 2);
            }
        }

        public int CornerRadius
        {
            get => _cornerRadius;
            set
            {
                if (_cornerRadius == value) return;
                _cornerRadius = value;
                RoundRectBackground.SetCornerRadius(_cornerRadius);
            }
        }

        /// <summary>
        /// Exists only so a binding can signal whether a view model is present; the getter always
        /// returns null.
        /// </summary>
        public DemoModeViewModel Vm
        {
            get => null;
            set
            {
                if (value == null)
                {
                    LongClick -= ShowTestPages;
                }
                else
                {
                    // Removing the handler before adding it keeps at most one subscription,
                    // however often the view model is rebound.
                    LongClick -= ShowTestPages;
                    LongClick += ShowTestPages;
                }
            }
        }
    }
}
