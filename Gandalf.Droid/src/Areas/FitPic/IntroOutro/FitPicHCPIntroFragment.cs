/*
 * Intro page shown to the health-care professional, with all behavior taken from
 * BaseFitPicStepsFragment.
 */
using Gandalf.Droid.Extensions;
using Gandalf.FitPic.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;

namespace Gandalf.Droid.Areas.FitPic.IntroOutro
{
    public class FitPicHCPIntroFragment : BaseFitPicStepsFragment<FitPicHCPIntroFragment, FitPicHCPIntroViewModel>
    {
       
    }
}
