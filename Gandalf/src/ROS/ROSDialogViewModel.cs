/*
 * Offers the user a rollback of fitting settings in a dialog and navigates to the install guide
 * with a rollback action. The constructor resolves the navigation service and blocks until the
 * cloud manager singleton is ready, storing it in a static property that all instances share; a
 * failure leaves it null. CheckIfAnyRfxAvailable and GenerateRollbackCommand apply the same
 * eligibility test to cached rollback info. OfferRollback builds the rollback command while it
 * builds the dialog, so it throws when nothing is eligible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Cloud;
using HearingInstrumentInfo = CyveZo.App.Cloud.HearingInstrumentInfo;
using Gandalf.ROS.InstallRfx;

namespace Gandalf.ROS
{
    public class ROSDialogViewModel : MvxViewModel
    {
        private static readonly ILogger                 logger = LogProvider.LogManager.GetLogger<ROSDialogViewModel>();
        private readonly        IMvxNavigationService   _navigationService;
        protected static        ICloudManager?          CloudManager { get; private set; } = default!;

        public ROSDialogViewModel()
        {
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            try
            {
                var cloudMgr = Singleton.Get<ICloudManager>();
                // Blocks the calling thread until the singleton task completes; a faulted task
                // throws here, and the catch logs it.
                cloudMgr.Wait();
                CloudManager = cloudMgr.Result;
            } catch(Exception ex)
            {
                logger.Error(ex, "Failed to get CloudManager with exception");
                CloudManager = null;
            }
        }

        /// <summary>
        /// Generates a command for rolling back data and setting it to apply
        /// </summary>
        private MvxCommand GenerateRollbackCommand()
        {
            RftCache rftCache = ROSCacheHelper.RftCache;
            PageViewModelAction installAction = PageViewModelAction.Undefined;
            RftRollBackInfo? rbi = null;

            // Demo mode takes the first cached rollback info without checking instruments or
            // eligibility.
            if (DemoModeHelper.IsInDemoMode)
            {
                rbi = rftCache.RollbackInfos.FirstOrDefault();
            }
            else
            {
                // A null cloud manager or registration gives an empty loop, which leads to the
                // exception below.
                foreach (var hi in CloudManager?.CurrentRegistrationInfo?.HearingInstrumentInfos ?? Enumerable.Empty<HearingInstrumentInfo>())
                {
                    RftRollBackInfo? storedRbi = rftCache[hi.HIIDAsString];
                    if (storedRbi != null)
                    {
                        if (storedRbi.LastFittedId != null)
                        {
                            // An entry is eligible only when it targets the instrument's current
                            // fitting and no package has been applied yet; if several instruments
                            // qualify, the last one in the list wins.
                            if (storedRbi.LastFittedId == hi.LastFittedId && storedRbi.AppliedPackage == RftRollBackAppliedPackage.None)
                            {
                                rbi = storedRbi;
                            }
                        }
                    }
                }
            }
            if (rbi == null)
            {
                throw new Exception("Fitting settings rollback called without a valid RFX rollback package");
            }

            // The rollback package takes priority over the dispenser package; for example, an
            // entry with both gets RollBack.
            if (rbi.RollbackPackage != null)
            {
                installAction = PageViewModelAction.RollBack;
            }
            else if (rbi.DispenserPackage != null)
            {
                installAction = PageViewModelAction.RollBackDispenser;
            }
            else
            {
                throw new Exception("Fitting settings rollback attempted but the RFX package does not contain a dispenser or rollback package");
            }

            // The chosen info and action are captured now and used when the command runs.
            return new MvxCommand(async () =>
            {
                PageViewModelInitArguments args = new PageViewModelInitArguments
                {
                    RfxId = rbi.RftId,
                    ItemType = HIUpdateItemType.RFT,
                    InstallAction = installAction
                };
                await _navigationService.Navigate<InstallGuideViewModel, PageViewModelInitArguments>(args);

            });
        }

        public void OfferRollback()
        {
            // GenerateRollbackCommand runs here, before the dialog is shown, so its exceptions
            // come out of OfferRollback; calling CheckIfAnyRfxAvailable first shows whether an
            // eligible entry exists.
            var buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonNoThanks")),
                DialogViewModelInitArguments.CreateBoldButton(new StringsIds("FPROfferRollbackAlertButtonLabelYes"), GenerateRollbackCommand())
            };

            DialogViewModel.ShowDialog(
                title: new StringsIds("FPROfferRollbackAlertHeader"),
                message: new StringsIds("FPROfferRollbackAlertBody"),
                buttons: buttons,
                orientation: GNOrientation.Horizontal,
                uitestid: UITestIDs.DialogBoxHiFittingRollback
                );
        }
        
        public bool CheckIfAnyRfxAvailable()
        {
            // Applies the same eligibility test as GenerateRollbackCommand but ignores demo mode,
            // and returns false when the cloud manager or its registration is missing.
            bool result = false;

            if (CloudManager != null && CloudManager.CurrentRegistrationInfo != null)
            {
                foreach (var hi in CloudManager.CurrentRegistrationInfo?.HearingInstrumentInfos ?? Enumerable.Empty<HearingInstrumentInfo>())
                {
                    RftRollBackInfo? rbi = ROSCacheHelper.RftCache[hi.HIIDAsString];
                    if (rbi != null)
                    {
                        if (rbi.LastFittedId != null)
                        {
                            if (rbi.LastFittedId == hi.LastFittedId && rbi.AppliedPackage == RftRollBackAppliedPackage.None)
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
