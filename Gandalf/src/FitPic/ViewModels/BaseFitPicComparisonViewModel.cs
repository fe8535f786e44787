/*
 * Base for screens that compare fit photos per hearing side. Initialize lets the subclass build
 * Items and picks the starting side. It then loads each item's fit info on a background task
 * without awaiting it, so the screen appears before the data does. Results are written back on the
 * main thread, where each item gets its FitInfo and HasBeenLoaded is set. Subclasses supply the
 * button texts and the left and right side views, which can report changes through
 * HearingSideChanged.
 */
using Gandalf.FitPic.Interfaces;
using Gandalf.FitPic.Models;
using Gandalf.ViewModels.Common;
using Microsoft.Maui.Graphics;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Tracking;
using System;

namespace Gandalf.FitPic.ViewModels
{
    public abstract class BaseFitPicComparisonViewModel : BaseFitPicItemViewModel<ItemModel>
    {
        protected readonly ITracker _tracker;

        private readonly IMvxMainThreadAsyncDispatcher _dispatcher;

        protected readonly FenreVioPicHelperFunctions _fitPicHelperFunctions;

        public event EventHandler HearingSideChanged;

        protected abstract string PrimaryButtonString { get; }

        protected abstract string SecondaryButtonString { get; }

        public abstract void LeftHearingAidView(bool isScroll = false);

        public abstract void RightHearingAidView(bool isScroll = false);

        protected BaseFitPicComparisonViewModel(IMvxNavigationService navigationService,
                                                FenreVioPicManager fitPicManager,
                                                FenreVioPicHelperFunctions fitPicHelperFunctions,
                                                ITracker tracker,
                                                IMvxMainThreadAsyncDispatcher dispatcher)
            : base(navigationService, fitPicManager)
        {
            _fitPicHelperFunctions = fitPicHelperFunctions ?? throw new ArgumentNullException(nameof(fitPicHelperFunctions));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            _dispatcher = dispatcher;
        }

        public override async System.Threading.Tasks.Task Initialize()
        {
            await base.Initialize();

            InitializeItems();

            SetDefaultSide();

            Description.LeftAligned();
            Title.LeftAligned();

            // Items are read on the background task and results are matched back by index. Items
            // must therefore keep the same order and count until the main-thread update runs.
            System.Threading.Tasks.Task.Run(async () =>
            {
                var fitInfoList = new System.Collections.Generic.List<FitInfo>();

                foreach (var item in Items)
                {
                    // Any hearing side other than Left is loaded as the right instrument.
                    var side = item.HearingSide == HearingSide.Left ? CyveZo.App.Model.HearingInstrumentSide.Left : CyveZo.App.Model.HearingInstrumentSide.Right;
                    var fitInfo = FitPicManager.LoadFitInfo(side, item.FitType);
                    fitInfoList.Add(fitInfo);
                }

                await _dispatcher.ExecuteOnMainThreadAsync(() =>
                {
                    for (int i = 0; i < fitInfoList.Count; i++)
                    {
                        Items[i].FitInfo = fitInfoList[i];
                        Items[i].HasBeenLoaded = true;
                    }
                }, true);
            });
        }

        /// <summary>
        /// The text argument is ignored, and the button always shows the subclass's
        /// PrimaryButtonString. The secondary button does the same with SecondaryButtonString.
        /// </summary>
        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, Gandalf.Classes.StringsIds text)
        {
            return base.CreatePrimaryButton(command, new Gandalf.Classes.StringsIds(PrimaryButtonString));
        }

        protected override ButtonViewModel CreateSecondaryButton(IMvxCommand command, Gandalf.Classes.StringsIds text)
        {
          return base.CreateSecondaryButton(command, new Gandalf.Classes.StringsIds(SecondaryButtonString));
        }

        protected abstract void InitializeItems();

        /// <summary>
        /// Left is preferred when its instrument is in use. Otherwise the right view is shown, even
        /// if the right instrument is not in use either.
        /// </summary>
        private void SetDefaultSide()
        {
            if (_fitPicHelperFunctions.LeftHearingInstrumentIsInUse)
            {
                LeftHearingAidView();
            }
            else
            {
                RightHearingAidView();
            }
        }

        /// <summary>
        /// The side value is passed as the event sender, so handlers read the side from sender
        /// rather than from the event args.
        /// </summary>
        protected void RaiseHearingSideChanged(HearingSide side, EventArgs args)
        {
            HearingSideChanged?.Invoke(side, args);
        }
    }
}
