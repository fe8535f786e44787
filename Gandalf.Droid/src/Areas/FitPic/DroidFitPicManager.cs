/*
 * Android version of FitPicManager. It passes every dependency unchanged to the shared base and
 * only reports that face detection is available on this platform.
 */
using Gandalf.Droid.Shared;
using Gandalf.FitPic;
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.ViewModels;

using MvvmCross.Navigation;
using Persistence;
using CyveZo.App.Tracking;

namespace Gandalf.Droid.Areas.FitPic
{
    public class DroidFitPicManager : FitPicManager
    {
        public DroidFitPicManager(IMvxNavigationService navigationService,
                                  IGNPresenter presenter,
                                  FenreVioPicFlowNavigationEvents flowNavigationEvents,
                                  IFileSystemAdapter fileSystemAdapter,
                                  FenreVioPicHelperFunctions fitPicHelperFunctions,
                                  IPersistenceManager persistenceManager,
                                  ITracker tracker)
            : base(navigationService, presenter, flowNavigationEvents, fileSystemAdapter, fitPicHelperFunctions, persistenceManager, tracker)
        {
        }

        /// <summary>
        /// Always true here, so shared logic that checks this flag takes its face-detection branch
        /// on Android.
        /// </summary>
        public override bool IsFaceDetectionSupported => true;
    }
}
