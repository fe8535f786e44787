/*
 * Event hub for the FitPic flow. Each event has a Raise method, letting the consent, intro, video
 * guide, camera permission, photo review, capture, fit info and insertion guide steps signal
 * progress. Every event is a plain EventHandler with no payload, so data such as captured photos
 * or fit info has to travel through other objects.
 */
using System;

namespace Gandalf.FitPic.Interfaces;

public interface FenreVioPicFlowNavigationEvents
{
    event EventHandler DidGrantLegalConsent;

    void RaiseDidGrantLegalConsent();

    event EventHandler DidSelectStartOnIntroPage;

    void RaiseDidSelectStartOnIntroPage();

    event EventHandler DidSelectShowMeOnIntroPage;

    void RaiseDidSelectShowMeOnIntroPage();

    event EventHandler DidSelectShowInsertionGuide;

    void RaiseDidSelectShowInsertionGuide();

    event EventHandler DidSelectStartOnVideoGuidePage;

    void RaiseDidSelectStartOnVideoGuidePage();

    event EventHandler DidSelectSkipVideoOnVideoGuidePage;

    void RaiseDidSelectSkipVideoOnVideoGuidePage();

    event EventHandler DidGrantCameraPermissions;

    void RaiseDidGrantCameraPermissions();
    
    /// <summary>
    /// These two events are the review choices: keep the photo as the reference or retake the
    /// photos.
    /// </summary>
    event EventHandler DidSelectUseAsReferencePhoto;

    void RaiseDidSelectUseAsReferencePhoto();
    
    event EventHandler DidSelectRetakePhotos;

    void RaiseDidSelectRetakePhotos();

    event EventHandler DidSelectCloseFitPicFlow;

    void RaiseDidSelectCloseFitPicFlow();

    event EventHandler DidCompleteCapture;

    void RaiseDidCompleteCapture();

    event EventHandler DidUpdateFitInfo;

    void RaiseDidUpdateFitInfo();

    event EventHandler DidCompleteInsertionGuide;

    void RaiseDidCompleteInsertionGuide();
}
