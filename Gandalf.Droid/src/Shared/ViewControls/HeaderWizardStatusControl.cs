/*
 * Extends the header with a wizard status view centred below the title. The base constructor runs
 * the base setup first, and then this Initialize adds the status view. Measuring and layout each
 * run the base pass first, then size and place the status view.
 */
using Android.Content;
using Android.Views;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Common;
using static Android.Views.View.MeasureSpec;

namespace Gandalf.Droid.Shared.ViewControls
{
    public class HeaderWizardStatusControl : HeaderControl
    {

        private WizardStatusControl _wizardStatusControl;

        public HeaderWizardStatusControl(Context context) : base(context, null)
        {
            Initialize();
        }

        private void Initialize()
        {
            _wizardStatusControl = new WizardStatusControl(Context);
            this.AddView(_wizardStatusControl);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The base pass sets this view's size and measures the buttons. The title and status
            // are then measured against the spec size, not the adjusted height.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            int width = GetSize(widthMeasureSpec);
            int height = GetSize(heightMeasureSpec);

            _title.Measure(MakeMeasureSpec(width, MeasureSpecMode.AtMost),
                MakeMeasureSpec(height, MeasureSpecMode.AtMost));

            _wizardStatusControl.Measure(MakeMeasureSpec(width, MeasureSpecMode.AtMost),
                MakeMeasureSpec(height, MeasureSpecMode.AtMost));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Runs after the base layout so the title's final position is known.
            _wizardStatusControl.LayoutCenter(this, _title, ViewExtensions.LayoutAlignment.Below);
        }

        public WizardStatusControl Status
        {
            get => _wizardStatusControl;
            set => _wizardStatusControl = value;
        }
    }
}
