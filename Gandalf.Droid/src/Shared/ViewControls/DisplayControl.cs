/*
 * Displays a title and a value label loaded from the display_control layout, and hides the value
 * label while its text is empty. The constructor finds both labels, and OnInitializeControl
 * subscribes to the value label's TextChanged so its visibility is worked out again after each
 * change. The control declares no bindings of its own.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace Gandalf.Droid.Shared.ViewControls
{
    [Register("gandalf/droid/shared/viewcontrols/DisplayControl")]
    public class DisplayControl : ControlBase<DisplayControl, MvxViewModel>, IDisplayControl
    {
        LabelControl headerDisplayField;
        LabelControl headerValueField;

        /// <summary>
        /// The fields are assigned after the base constructor returns, so OnInitializeControl uses
        /// Text only if it runs after this point.
        /// </summary>
        public DisplayControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            headerDisplayField = CreateHeaderDisplayField();
            headerValueField = CreateHeaderValueField();
        }

        public LabelControl Title
        {
            get
            {
                return headerDisplayField;
            }
            // Replacing a label here does not move the TextChanged handler, which stays on
            // whichever label Text returned when OnInitializeControl ran.
            set
            {
                headerDisplayField = value;
            }
        }

        public LabelControl Text
        {
            get
            {
                return headerValueField;
            }
            set
            {
                headerValueField = value;
            }
        }

        protected override void OnInitializeControl()
        {
            // A lambda is subscribed and never removed, so the handler stays attached for as long
            // as the label lives.
            Text.TextChanged += (sender, e) => UpdateLayoutVisibility();
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<DisplayControl, MvxViewModel> set)
        {
        }

        protected override int ResourceLayoutId
        {
            get
            {
                return Resource.Layout.display_control;
            }
        }

        private LabelControl CreateHeaderDisplayField()
        {
            return FindViewById<LabelControl>(Resource.Id.HeaderDisplayField);
        }

        private LabelControl CreateHeaderValueField()
        {
            return FindViewById<LabelControl>(Resource.Id.HeaderValueField);
        }

        /// <summary>
        /// Null or empty text sets the value label to Gone, which also removes its space, and any
        /// other text makes it Visible again.
        /// </summary>
        private void UpdateLayoutVisibility()
        {
            if (string.IsNullOrEmpty(headerValueField.Text))
            {
                headerValueField.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                headerValueField.Visibility = Android.Views.ViewStates.Visible;
            }
        }
    }
}
