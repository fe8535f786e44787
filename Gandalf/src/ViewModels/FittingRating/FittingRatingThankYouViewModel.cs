/*
 * Builds the thank-you texts from the rating value that the navigation manager holds when the page
 * is constructed. CurrentRating must already be set, because the constructor reads its Value.
 * Happy and NotSet show a header and a caption body. Any other value puts both texts into one
 * caption label and uses the header style for the question offering RSR. The check-mark icon is
 * the same in every case.
 */
using MvvmCross.ViewModels;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using CyveZo.XPlatform.CloudCommonData;

namespace Gandalf.ViewModels.FittingRating
{
    public class FittingRatingThankYouViewModel : MvxViewModel
    {        
        private readonly IFittingRatingNavigationManager FittingRatingNavigationManager;
        
        public LabelViewModel ThankYouLabel { get; set; }
        public IconViewModel CheckMarkIcon { get; set; }
        public LabelViewModel RatingSentText { get; set; }
        
        public FittingRatingThankYouViewModel(IFittingRatingNavigationManager fittingRatingNavigationManager)
        {
            FittingRatingNavigationManager = fittingRatingNavigationManager;
            if ((FittingRatingNavigationManager.CurrentRating.Value == RFTRatingsValue.Happy) || (FittingRatingNavigationManager.CurrentRating.Value == RFTRatingsValue.NotSet)) {
                ThankYouLabel = RosStylingHelper.CreateCenterHeader(new StringsIds("FPRSuccessfullySentHeader"));
                RatingSentText = new LabelViewModel
                {
                    Text = new StringsIds("FPRSuccessfullySentBody"),
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered
                };
            } else {
                ThankYouLabel = new LabelViewModel
                {
                    Text = new StringsIds("FPRSuccessfullySentHeader") + "\n\n" + new StringsIds("FPRSuccessfullySentBody"),
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered
                };
                RatingSentText = RosStylingHelper.CreateCenterHeader(new StringsIds("FPROfferRSRQuestion"));
            }
            CheckMarkIcon = new IconViewModel { IconName = "con_middle_check_l", NormalColor = SharedThemeManager.LightTheme.Success };            
        }
    }
}
