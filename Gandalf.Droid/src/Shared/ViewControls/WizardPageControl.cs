/*
 * Builds a wizard page inside a relative layout: a header pinned to the top, a footer pinned to
 * the bottom, and a frame that fills the space between them for page content. The layout runs
 * once, in the constructor.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.GNBindableLayouts;

namespace Gandalf.Droid.Shared.ViewControls
{
    /// <summary>
    /// Register gives the class a fixed Java-side name so Android can locate it by that name.
    /// </summary>
    [Register("gandalf/droid/shared/viewcontrols/WizardPageControl")]
    public class WizardPageControl : GNRelativeLayout
    {
        public HeaderWizardStatusControl Header { get; private set; }
        public FrameLayout Frame { get; private set; }
        public FooterControl Footer { get; private set; }

        public WizardPageControl(Context context) : base(context)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            this.Header = this.InitAndAdd<HeaderWizardStatusControl>(Resource.Id.wizard_header);
            this.Footer = this.InitAndAdd<FooterControl>(Resource.Id.wizard_footer);
            this.Frame = this.InitAndAdd<FrameLayout>();
            // The container gets a known resource id so other code can find it as the page host.
            this.Frame.Id = Resource.Id.WizardPageContainer;

            var headerParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            headerParams.AddRule(LayoutRules.AlignParentTop);

            var footerParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            footerParams.AddRule(LayoutRules.AlignParentBottom);

            // The frame's MatchParent size is limited by the Below and Above rules, so it takes
            // only the height left between the header and the footer.
            var pageParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // The rules refer to Header.Id and Footer.Id, so both views need their ids before
            // these rules are built.
            pageParams.AddRule(LayoutRules.Below, this.Header.Id);
            pageParams.AddRule(LayoutRules.Above, this.Footer.Id);

            this.Header.LayoutParameters = headerParams;
            this.Footer.LayoutParameters = footerParams;
            this.Frame.LayoutParameters = pageParams;
        }
    }
}
