using System;
using System.Collections.Generic;
using System.Linq;
using CyveZo.App.Model;
using Gandalf.Favorites;
using Gandalf.Managers;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>Program and favourite jobs of the running app, on the demo instruments.</summary>
    [Collection(nameof(RunningApp))]
    public class HearingSystemJobTests
    {
        private readonly IHearingModel model = Mvx.IoCProvider.Resolve<IHearingModel>();
        private readonly IProgramManager programs = Mvx.IoCProvider.Resolve<IProgramManager>();
        private readonly IFavoriteManager favorites = Mvx.IoCProvider.Resolve<IFavoriteManager>();

        public HearingSystemJobTests()
        {
            model.DemoMode = true; // as the pairing flow does when the user goes to demo mode
            Assert.True(RunningApp.PumpUntil(() => programs.AvailableProgramDefinitions?.Any(programs.IsManualProgram) == true));
        }

        /// <summary>The instruments switch program on their own, as with their push button.</summary>
        private void InstrumentsSwitchTo(ProgramIndex index)
        {
            // Each test starts here: it drives the app from its main thread, so the app's async handlers run on the main loop.
            Android.OS.Looper.PrepareMainLooper();
            model.CurrentHearingSystem.SelectedProgramIndex(index, false);
            Assert.True(RunningApp.PumpUntil(() => programs.GetCurrentSelectedProgramIndex() == index));
        }

        private ProgramInformation ManualProgramOtherThanCurrent() =>
            programs.AvailableProgramDefinitions.First(p => programs.IsManualProgram(p) && (ProgramIndex)p.Index != model.CurrentHearingSystem.Left.SelectedProgram.Index);

        [Fact]
        public void SelectingAProgramMakesItActiveOnBothInstrumentsAndTellsTheViews()
        {
            InstrumentsSwitchTo(ProgramIndex.P2);
            var target = ManualProgramOtherThanCurrent();
            var raised = 0;
            EventHandler onChange = (s, e) => raised++;
            programs.ProgramSelectionChanged += onChange;
            try
            {
                programs.TopCollectionViewItemClickCommand.Execute(target);
            }
            finally
            {
                programs.ProgramSelectionChanged -= onChange;
            }

            var system = model.CurrentHearingSystem;
            Assert.Equal(target.Index, (ushort)system.Left.SelectedProgram.Index);
            Assert.Equal(target.Index, (ushort)system.Right.SelectedProgram.Index);
            Assert.True(programs.IsProgramInformationSelected(target));
            Assert.True(raised > 0);
        }

        [Fact]
        public void ATapOnAProgramIsIgnoredWhileTheInstrumentsRunTheirAutoProgram()
        {
            InstrumentsSwitchTo(ProgramIndex.Auto);
            programs.TopCollectionViewItemClickCommand.Execute(ManualProgramOtherThanCurrent());
            Assert.Equal(ProgramIndex.Auto, model.CurrentHearingSystem.Left.SelectedProgram.Index);
            Assert.Equal(ProgramIndex.Auto, model.CurrentHearingSystem.Right.SelectedProgram.Index);
        }

        [Fact]
        public void NoFavoriteIsAddedBeyondTheMaximum()
        {
            InstrumentsSwitchTo(ProgramIndex.P2);
            var added = new List<Favorite>();
            try
            {
                while (favorites.FavoritesFreeSlots() && added.Count < 100)
                {
                    Assert.Equal(AddFavoriteEnumStatus.IsPossible, favorites.CanAddFavorite());
                    var snapshot = favorites.CreateFavoriteSnapShotFromHI();
                    snapshot.FriendlyName = "Place " + added.Count;
                    added.Add(favorites.AddFavorite(snapshot));
                }
                Assert.NotEmpty(added);
                Assert.Equal(AddFavoriteEnumStatus.MaximumNumberExceeded, favorites.CanAddFavorite());
                var extra = favorites.CreateFavoriteSnapShotFromHI();
                extra.FriendlyName = "One too many";
                Assert.Throws<MaxNumberOfFavoritesException>(() => favorites.AddFavorite(extra));
            }
            finally
            {
                added.ForEach(favorites.DeleteFavorite);
            }
        }
    }
}
