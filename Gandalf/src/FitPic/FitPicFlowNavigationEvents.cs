/*
 * Holds the events of the picture flow as plain EventHandler events, each paired with a Raise
 * method that invokes it with this object as sender and EventArgs.Empty. A Raise call with no
 * subscribers does nothing, because of the null-conditional invoke. Code that handles a page calls
 * the matching Raise method, and whoever subscribed reacts.
 */
using System;
using Gandalf.FitPic.Interfaces;

namespace Gandalf.FitPic
{
	public class FitPicFlowNavigationEvents : FenreVioPicFlowNavigationEvents
	{
		public event EventHandler DidGrantLegalConsent;
		public event EventHandler DidSelectStartOnIntroPage;
		public event EventHandler DidSelectShowMeOnIntroPage;
		public event EventHandler DidSelectShowInsertionGuide;
		public event EventHandler DidSelectStartOnVideoGuidePage;
		public event EventHandler DidSelectSkipVideoOnVideoGuidePage;
		public event EventHandler DidGrantCameraPermissions;
		public event EventHandler DidSelectUseAsReferencePhoto;
		public event EventHandler DidSelectRetakePhotos;
		public event EventHandler DidSelectCloseFitPicFlow;
		public event EventHandler DidCompleteCapture;
		public event EventHandler DidSelectShowMeMoreOnComparisonPage;

		public void RaiseDidGrantLegalConsent()
		{
			// The ?. operator reads the delegate once, so a handler removed between the null check
			// and the call cannot cause a NullReferenceException here.
			DidGrantLegalConsent?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectStartOnIntroPage()
		{
			DidSelectStartOnIntroPage?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectShowMeOnIntroPage()
		{
			DidSelectShowMeOnIntroPage?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectShowInsertionGuide()
		{
			DidSelectShowInsertionGuide?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectStartOnVideoGuidePage()
		{
			DidSelectStartOnVideoGuidePage?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectSkipVideoOnVideoGuidePage()
		{
			DidSelectSkipVideoOnVideoGuidePage?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidGrantCameraPermissions()
		{
			DidGrantCameraPermissions?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectUseAsReferencePhoto()
		{
			DidSelectUseAsReferencePhoto?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectRetakePhotos()
		{
			DidSelectRetakePhotos?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectCloseFitPicFlow()
		{
			DidSelectCloseFitPicFlow?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidCompleteCapture()
		{
			DidCompleteCapture?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDidSelectShowMeMoreOnComparisonPage()
		{
			DidSelectShowMeMoreOnComparisonPage?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Declared after the Raise methods but follows the same pattern: no subscribers means no
		/// effect.
		/// </summary>
		public event EventHandler DidUpdateFitInfo;
		public void RaiseDidUpdateFitInfo()
		{
			// System.EventArgs is the same type as the EventArgs used above, since System is
			// imported.
			DidUpdateFitInfo?.Invoke(this, System.EventArgs.Empty);
		}

		public event EventHandler DidCompleteInsertionGuide;
		public void RaiseDidCompleteInsertionGuide()
		{
			DidCompleteInsertionGuide?.Invoke(this, System.EventArgs.Empty);
		}
	}
}
