/*
 * Drives the patient photo flow by turning events on the owner's shared event object into
 * navigations. StartAsync accepts only PatientFlow: it calls Initialize, opens the patient intro
 * screen and tracks that view. From the intro the user either starts right away, or first watches
 * the video guide and then starts or skips. All three routes meet in one permission check that
 * leads to face detection. A finished capture opens the comparison screen, from which the
 * insertion guide can be opened and, once completed, left with a back navigation.
 */
using System;
using System.Threading.Tasks;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.ViewModels;
using Gandalf.FitPic.ViewModels.FaceDetection;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Navigation;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.FitPic
{
    public class FitPicPatientFlowNavigationManager : BaseFitPicFlowNavigationManager
    {
        public FitPicPatientFlowNavigationManager(FenreVioPicManager owner,
                                                  IMvxNavigationService navigationService,
                                                  IGNPresenter presenter,
                                                  FenreVioPicHelperFunctions fitPicHelperFunctions,
                                                  ITracker tracker)
            : base(owner,
                   navigationService,
                   presenter,
                   fitPicHelperFunctions,
                   tracker)
        {
        }

        /// <summary>
        /// Subscribes nine handlers. DetachFlowNavigationEvents removes the same nine in a
        /// different order, which does not matter for unsubscription.
        /// </summary>
        protected override void AttachFlowNavigationEvents()
        {
            _owner.FlowNavigationEvents.DidSelectStartOnIntroPage += FlowNavigationEvents_DidSelectStartOnIntroPage;
            _owner.FlowNavigationEvents.DidSelectShowMeOnIntroPage += FlowNavigationEvents_DidSelectShowMeOnIntroPage;
            _owner.FlowNavigationEvents.DidSelectStartOnVideoGuidePage += FlowNavigationEvents_DidSelectStartOnVideoGuidePage;
            _owner.FlowNavigationEvents.DidSelectSkipVideoOnVideoGuidePage += FlowNavigationEvents_DidSelectSkipVideoOnVideoGuidePage;
            _owner.FlowNavigationEvents.DidGrantCameraPermissions += FlowNavigationEvents_DidGrantCameraPermissions;
            _owner.FlowNavigationEvents.DidSelectRetakePhotos += FlowNavigationEvents_DidSelectRetakePhotos;
            _owner.FlowNavigationEvents.DidCompleteCapture += FlowNavigationEvents_DidCompleteCapture;
            _owner.FlowNavigationEvents.DidSelectShowInsertionGuide += FlowNavigationEvents_DidSelectShowInsertionGuide;
            _owner.FlowNavigationEvents.DidCompleteInsertionGuide += FlowNavigationEvents_DidCompleteInsertionGuide;
        }

        protected override void DetachFlowNavigationEvents()
        {
            _owner.FlowNavigationEvents.DidSelectStartOnIntroPage -= FlowNavigationEvents_DidSelectStartOnIntroPage;
            _owner.FlowNavigationEvents.DidSelectShowMeOnIntroPage -= FlowNavigationEvents_DidSelectShowMeOnIntroPage;
            _owner.FlowNavigationEvents.DidSelectStartOnVideoGuidePage -= FlowNavigationEvents_DidSelectStartOnVideoGuidePage;
            _owner.FlowNavigationEvents.DidSelectSkipVideoOnVideoGuidePage -= FlowNavigationEvents_DidSelectSkipVideoOnVideoGuidePage;
            _owner.FlowNavigationEvents.DidGrantCameraPermissions -= FlowNavigationEvents_DidGrantCameraPermissions;
            _owner.FlowNavigationEvents.DidSelectRetakePhotos -= FlowNavigationEvents_DidSelectRetakePhotos;
            _owner.FlowNavigationEvents.DidCompleteCapture -= FlowNavigationEvents_DidCompleteCapture;
            _owner.FlowNavigationEvents.DidCompleteInsertionGuide -= FlowNavigationEvents_DidCompleteInsertionGuide;
            _owner.FlowNavigationEvents.DidSelectShowInsertionGuide -= FlowNavigationEvents_DidSelectShowInsertionGuide;
        }

        public async override Task StartAsync(FitPicFlowType fitPicFlowType)
        {
            Initialize();

            // Any other flow type, including both HCP types, throws NotImplementedException.
            if (fitPicFlowType == FitPicFlowType.PatientFlow)
            {
                await NavigateAsync(typeof(FitPicPatientIntroViewModel));
                // The intro view is tracked only after navigation to it has finished.
                _tracker.NavigationEvent().NavigatedTo(ViewType.PairingPatientFitPicIntroView);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// These three handlers return as soon as the permission check starts, since they call an
        /// async void method that cannot be awaited.
        /// </summary>
        private void FlowNavigationEvents_DidSelectStartOnIntroPage(object sender, EventArgs e)
        {
            ProceedToCameraPermissionsOrFaceDetectionAsync();
        }

        private void FlowNavigationEvents_DidSelectSkipVideoOnVideoGuidePage(object sender, EventArgs e)
        {
            ProceedToCameraPermissionsOrFaceDetectionAsync();
        }

        private void FlowNavigationEvents_DidSelectStartOnVideoGuidePage(object sender, EventArgs e)
        {
            ProceedToCameraPermissionsOrFaceDetectionAsync();
        }

        /// <summary>
        /// Show me detours through the video guide; its start and skip events both come back to the
        /// permission check.
        /// </summary>
        private async void FlowNavigationEvents_DidSelectShowMeOnIntroPage(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicVideoGuideViewModel));
        }

        /// <summary>
        /// When camera access is already granted, the permission screen is skipped. Otherwise that
        /// screen opens, and DidGrantCameraPermissions later moves on to face detection.
        /// </summary>
        private async void ProceedToCameraPermissionsOrFaceDetectionAsync()
        {
            if (await _fitPicHelperFunctions.AreCameraPermissionsAllowed())
            {
                await NavigateAsync(typeof(FitPicPatientFaceDetectionViewModel));
            }
            else
            {
                await NavigateAsync(typeof(FitPicAllowCameraPermissionsViewModel));
            }
        }

        private async void FlowNavigationEvents_DidGrantCameraPermissions(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicPatientFaceDetectionViewModel));
        }

        /// <summary>
        /// Retaking returns to the same patient face detection screen used for the first capture.
        /// </summary>
        private async void FlowNavigationEvents_DidSelectRetakePhotos(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicPatientFaceDetectionViewModel));
        }

        /// <summary>
        /// The fit check access is tracked before navigating, so it is recorded even if navigation
        /// to the comparison screen then fails.
        /// </summary>
        private async void FlowNavigationEvents_DidCompleteCapture(object sender, EventArgs e)
        {
            _tracker.FitPicEvent().CheckMyFitAccessed();
            await NavigateAsync(typeof(FitPicComparisonViewModel));
        }

        /// <summary>
        /// The insertion guide is left through NavigateBack when DidCompleteInsertionGuide fires,
        /// instead of a forward navigation to another view model.
        /// </summary>
        private async void FlowNavigationEvents_DidSelectShowInsertionGuide(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicInsertionGuideViewModel));
        }

        private void FlowNavigationEvents_DidCompleteInsertionGuide(object sender, EventArgs e)
        {
            NavigateBack();
        }
    }
}
