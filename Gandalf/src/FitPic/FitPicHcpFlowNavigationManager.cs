/*
 * Drives the screen sequence of the healthcare-provider photo flow by mapping flow events to
 * view-model navigations. The owning manager creates this class, and StartAsync calls Initialize
 * before opening the first screen for the chosen flow type. After that, each event raised on the
 * owner's shared FlowNavigationEvents object moves the flow one step. The HcpFlow path runs
 * through legal info, intro, camera permission when needed, face detection, reference review and
 * outro. HcpFlowFromReference enters directly at the reference review screen.
 */
using System;
using System.Threading.Tasks;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.ViewModels;
using Gandalf.FitPic.ViewModels.FaceDetection;
using Microsoft.Maui.ApplicationModel;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.RemoteCommunication.Domain;

namespace Gandalf.FitPic
{
    public class FitPicHcpFlowNavigationManager : BaseFitPicFlowNavigationManager
    {
        public FitPicHcpFlowNavigationManager(FenreVioPicManager owner,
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
        /// Subscribes six handlers to the owner's shared event object. DetachFlowNavigationEvents
        /// must remove the same six, or handlers from a finished flow would keep navigating.
        /// </summary>
        protected override void AttachFlowNavigationEvents()
        {
            _owner.FlowNavigationEvents.DidGrantLegalConsent += FlowNavigationEvents_DidGrantLegalConsent;
            _owner.FlowNavigationEvents.DidSelectStartOnIntroPage += FlowNavigationEvents_DidSelectStartOnIntroPage;
            _owner.FlowNavigationEvents.DidGrantCameraPermissions += FlowNavigationEvents_DidGrantCameraPermissions;
            _owner.FlowNavigationEvents.DidSelectUseAsReferencePhoto += FlowNavigationEvents_DidSelectUseAsReferencePhoto;
            _owner.FlowNavigationEvents.DidSelectRetakePhotos += FlowNavigationEvents_DidSelectRetakePhotos;
            _owner.FlowNavigationEvents.DidCompleteCapture += FlowNavigationEvents_DidCompleteCapture;
        }

        protected override void DetachFlowNavigationEvents()
        {
            _owner.FlowNavigationEvents.DidGrantLegalConsent -= FlowNavigationEvents_DidGrantLegalConsent;
            _owner.FlowNavigationEvents.DidSelectStartOnIntroPage -= FlowNavigationEvents_DidSelectStartOnIntroPage;
            _owner.FlowNavigationEvents.DidGrantCameraPermissions -= FlowNavigationEvents_DidGrantCameraPermissions;
            _owner.FlowNavigationEvents.DidSelectUseAsReferencePhoto -= FlowNavigationEvents_DidSelectUseAsReferencePhoto;
            _owner.FlowNavigationEvents.DidSelectRetakePhotos -= FlowNavigationEvents_DidSelectRetakePhotos;
            _owner.FlowNavigationEvents.DidCompleteCapture -= FlowNavigationEvents_DidCompleteCapture;
        }

        /// <summary>
        /// Any flow type other than the two HCP variants throws NotImplementedException. That
        /// includes PatientFlow, which the owner routes to the patient manager instead.
        /// </summary>
        public async override Task StartAsync(FitPicFlowType fitPicFlowType)
        {
            Initialize();

            switch (fitPicFlowType)
            {
                case FitPicFlowType.HcpFlow:
                    await NavigateAsync(typeof(FitPicHCPLegalInfoViewModel));
                    // The intro view is tracked only after navigation to the legal info screen has
                    // finished, and only on the HcpFlow path.
                    _tracker.NavigationEvent().NavigatedTo(ViewType.PairingHealthcareProviderFitPicIntroView);
                    break;
                case FitPicFlowType.HcpFlowFromReference:
                    // Entering at the reference screen relies on the owner having copied the saved
                    // reference fit into the candidate slot before StartAsync runs.
                    await NavigateAsync(typeof(FitPicReferenceViewModel));
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        private async void FlowNavigationEvents_DidGrantLegalConsent(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicHCPIntroViewModel));
        }

        /// <summary>
        /// Checks the camera permission status first. When it is already granted, the permission
        /// screen is skipped and face detection opens directly. Otherwise the permission screen is
        /// shown, and DidGrantCameraPermissions later leads to face detection.
        /// </summary>
        private async void FlowNavigationEvents_DidSelectStartOnIntroPage(object sender, EventArgs e)
        {
            if (await _fitPicHelperFunctions.AreCameraPermissionsAllowed())
            {
                await NavigateAsync(typeof(FitPicHCPFaceDetectionViewModel));
            }
            else
            {
                await NavigateAsync(typeof(FitPicAllowCameraPermissionsViewModel));
            }
        }

        private async void FlowNavigationEvents_DidGrantCameraPermissions(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicHCPFaceDetectionViewModel));
        }

        /// <summary>
        /// Retaking photos returns to the same face detection screen as a first capture.
        /// </summary>
        private async void FlowNavigationEvents_DidSelectRetakePhotos(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicHCPFaceDetectionViewModel));
        }

        private async void FlowNavigationEvents_DidSelectUseAsReferencePhoto(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicOutroViewModel));
        }

        private async void FlowNavigationEvents_DidCompleteCapture(object sender, EventArgs e)
        {
            await NavigateAsync(typeof(FitPicReferenceViewModel));
        }
    }
}
