/*
 * Outro page that only changes the placement of the base fragment's image.
 */
using Gandalf.Droid.Extensions;
using Gandalf.FitPic.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using AndroidX.ConstraintLayout.Widget;
using Android.Graphics;

namespace Gandalf.Droid.Areas.FitPic.IntroOutro
{
    public class FitPicOutroFragment : BaseFitPicFragment<FitPicOutroFragment, FitPicOutroViewModel>
    {
        protected override void SetupImageConstraints(ConstraintSet constraintSet)
        {
            // 50 dp in pixels; at a density of 3 that is 150.
            var navBarMargin = (int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, 50, Resources.DisplayMetrics);
            constraintSet.Connect(_imageView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, navBarMargin);
            // Height is 30 percent of the parent and width 50 percent.
            constraintSet.ConstrainPercentHeight(_imageView.Id, 0.3F);
            constraintSet.Connect(_imageView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_imageView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // Start and end are tied to the parent and the bias is 0.5, which centers the image
            // horizontally.
            constraintSet.SetHorizontalBias(_imageView.Id, 0.5f);
            constraintSet.ConstrainPercentWidth(_imageView.Id, .5f);
        }
    }
}
