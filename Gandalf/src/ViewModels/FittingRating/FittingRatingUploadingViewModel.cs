/*
 * Submits the manager's CurrentRating as soon as the page initializes, records the outcome on the
 * manager as SubmitStateEnum, then advances. On success it sends a tracking event with the caller,
 * the comparison and the rating value, and sets Submitted. A false result or any exception sets
 * SubmitError, so the manager can pick the error page.
 */
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.ROS;
using Gandalf.ViewModels.Common;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace Gandalf.ViewModels.FittingRating
{
    public class FittingRatingUploadingViewModel : MvxViewModel
    {
        private readonly IFittingRatingNavigationManager FittingRatingNavigationManager;
        private readonly IFittingRatingRepository FittingRatingRepository;

        public PelnoDor TintColor { get; set; } = SharedThemeManager.LightTheme.Brand;

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<FittingRatingUploadingViewModel>();
        private readonly ITracker _tracker;

        public FittingRatingUploadingViewModel(IFittingRatingNavigationManager fittingRatingNavigationManager,
            IFittingRatingRepository fittingRatingRepository, ITracker tracker)
        {
            FittingRatingNavigationManager = fittingRatingNavigationManager;
            FittingRatingRepository = fittingRatingRepository;
            _tracker = tracker;
        }
        
        public override async Task Initialize()
        {
            await base.Initialize();

            try
            {
                // Any exception thrown during the submit or the tracking call ends in the catch
                // below, and the state becomes SubmitError.
                var success = await FittingRatingRepository.SubmitFittingRating(FittingRatingNavigationManager.CurrentRating);
                if (success)
                {
                    _tracker.FittingRatingEvent().FittingRatingSucceded(FittingRatingNavigationManager.Caller,
                    FittingRatingNavigationManager.CurrentRating.FittingComparison.ToString(),
                    FittingRatingNavigationManager.CurrentRating.Value.ToString());
                    FittingRatingNavigationManager.SubmitStateEnum = SubmitStateEnum.Submitted;
                }
                else
                {
                    FittingRatingNavigationManager.SubmitStateEnum = SubmitStateEnum.SubmitError;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Exception in FittingRatingUploadingViewModel.Init.");
                FittingRatingNavigationManager.SubmitStateEnum = SubmitStateEnum.SubmitError;
            }

            // This sits outside the try, so the flow advances whether the submit succeeded, failed
            // or threw.
            FittingRatingNavigationManager.GoToNextState();
        }
    }
}
