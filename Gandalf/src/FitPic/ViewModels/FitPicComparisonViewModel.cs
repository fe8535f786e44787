/*
 * Shows the FitPic comparison of current-fit and reference-fit items for each hearing side in use,
 * and maps its buttons onto the shared flow navigation events. The left navigation action asks to
 * retake photos, and the primary button closes the flow. The secondary button opens the insertion
 * guide and is visible only when HasRieDevice is true. InitializeItems builds the full item list
 * in a loading state, and the left and right view methods narrow SelectedItems to one side and set
 * the matching title.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Interfaces;
using MvvmCross.Base;
using MvvmCross.Navigation;
using CyveZo.App.Tracking;

namespace Gandalf.FitPic.ViewModels
{
    public class FitPicComparisonViewModel : BaseFitPicComparisonViewModel
    {
        protected override string PrimaryButtonString { get; } = "ConsentPopupToolbarItemExit";
        protected override string SecondaryButtonString { get; } = "BluetoothShowHowToEnableButtonText";

        public FitPicComparisonViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager,
            FenreVioPicHelperFunctions fitPicHelperFunctions, ITracker tracker,
            IMvxMainThreadAsyncDispatcher dispatcher) :
            base(navigationService, fitPicManager, fitPicHelperFunctions, tracker, dispatcher)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            SecondaryActionVisible = _fitPicHelperFunctions.HasRieDevice;
            Description.Text = new StringsIds("FitPicComparisonDescription");
            LeftNavigationBarActionVisible = true;
        }

        protected override Task DoLeftNavigationBarCommand()
        {
            FitPicManager.FlowNavigationEvents.RaiseDidSelectRetakePhotos();

            return base.DoLeftNavigationBarCommand();
        }

        protected override Task DoPrimaryCommand()
        {
            FitPicManager.FlowNavigationEvents.RaiseDidSelectCloseFitPicFlow();

            return base.DoPrimaryCommand();
        }

        /// <summary>
        /// Unlike the other two commands, this one does not call the base implementation; it only
        /// raises the event.
        /// </summary>
        protected override Task DoSecondaryCommand()
        {
            FitPicManager.FlowNavigationEvents.RaiseDidSelectShowInsertionGuide();

            return Task.CompletedTask;
        }

        protected override void InitializeItems()
        {
            Items = new ObservableCollection<ItemModel>();

            // Each side in use adds a pair: the current fit (third argument false) followed by the
            // reference fit (true). With both sides in use the list holds four items, left pair
            // first; with neither side in use it stays empty.
            if (_fitPicHelperFunctions.LeftHearingInstrumentIsInUse)
            {
                Items.Add(ItemModel.BuildItemModelInLoadingState(HearingSide.Left, FitType.CurrentFit,
                    false));
                Items.Add(ItemModel.BuildItemModelInLoadingState(HearingSide.Left, FitType.ReferenceFit, true));
            }

            if (_fitPicHelperFunctions.RightHearingInstrumentIsInUse)
            {
                Items.Add(ItemModel.BuildItemModelInLoadingState(HearingSide.Right, FitType.CurrentFit,
                    false));
                Items.Add(ItemModel.BuildItemModelInLoadingState(HearingSide.Right, FitType.ReferenceFit, true));
            }
        }

        public override void LeftHearingAidView(bool isScroll = false)
        {
            // The previous collection is emptied before it is replaced, so anything still holding
            // the old reference also sees it cleared.
            SelectedItems?.Clear();
            SelectedItems = new ObservableCollection<ItemModel>(
                Items.Where(x => x.HearingSide.Equals(HearingSide.Left)));

            // Raised explicitly after the assignment so bindings refresh to the new collection.
            RaisePropertyChanged(nameof(SelectedItems));

            Title.Text = new StringsIds("Mfi2TextLeft");

            // The hearing-side event is raised only for scroll-driven changes; a direct call just
            // updates the selection and title.
            if (isScroll)
            {
                RaiseHearingSideChanged(HearingSide.Left, EventArgs.Empty);
            }
        }

        public override void RightHearingAidView(bool isScroll = false)
        {
            // Mirrors the left view: the old selection is cleared, only right-side items are kept,
            // and the right title is set.
            SelectedItems?.Clear();
            SelectedItems = new ObservableCollection<ItemModel>(
                Items.Where(x => x.HearingSide.Equals(HearingSide.Right)));

            RaisePropertyChanged(nameof(SelectedItems));

            Title.Text = new StringsIds("Mfi2TextRight");

            if (isScroll)
            {
                RaiseHearingSideChanged(HearingSide.Right, EventArgs.Empty);
            }
        }
    }
}
