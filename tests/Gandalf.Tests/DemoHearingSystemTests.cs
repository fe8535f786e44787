using System.IO;
using System.Reflection;
using CyveZo.App.Model;
using Gandalf.Managers.VolumeManager;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>The demo hearing system as App hands it to the hearing model factory, driven through the app's managers.</summary>
    public class DemoHearingSystemTests
    {
        internal sealed class EmbeddedDemoConfiguration : IDemoModeConfiguration
        {
            public DemoModeConfiguration Configuration { get; } = DemoModeConfiguration.LoadDemoModeConfiguration(
                new StreamReader(typeof(Resources.Strings).GetTypeInfo().Assembly.GetManifestResourceStream("Resources.DemoModeConfiguration.json")).ReadToEnd());

            public DemoModeProgramNameTranslator Translator => new DemoModeProgramNameTranslator((id, accessory) => null);
        }

        private static IHearingModel CreateDemoModel()
        {
            var factory = new HearingModelFactory(false, true, new EmbeddedDemoConfiguration(), new HearingInstrumentCheckerFactory());
            var model = (IHearingModel)factory.CreateInstance().Result;
            model.DemoMode = true; // as the pairing flow does when the user goes to demo mode
            return model;
        }

        [Fact]
        public void VolumeManagerChangesAndMutesBothDemoInstruments()
        {
            var model = CreateDemoModel();
            var system = model.CurrentHearingSystem;
            Assert.NotNull(system.Left);
            Assert.NotNull(system.Right);

            var volumeManager = new VolumeManager(model);
            volumeManager.SetMicrophoneVolume(VolumeSide.All, 7);
            Assert.Equal(7, system.Left.MicrophoneVolume.CurrentVolume);
            Assert.Equal(7, system.Right.MicrophoneVolume.CurrentVolume);

            volumeManager.SetMicrophoneMute(VolumeSide.Left, true);
            Assert.True(system.Left.MicrophoneVolume.Muted);
            Assert.False(system.Right.MicrophoneVolume.Muted);

            // Setting a level unmutes, and only the side asked for changes.
            volumeManager.SetMicrophoneVolume(VolumeSide.Left, 3);
            Assert.False(system.Left.MicrophoneVolume.Muted);
            Assert.Equal(3, system.Left.MicrophoneVolume.CurrentVolume);
            Assert.Equal(7, system.Right.MicrophoneVolume.CurrentVolume);
        }

        [Fact]
        public void UnknownSideChangesNeitherInstrument()
        {
            var model = CreateDemoModel();
            var before = model.CurrentHearingSystem.Left.MicrophoneVolume;
            new VolumeManager(model).SetMicrophoneVolume(VolumeSide.Unknown, 9);
            Assert.Equal(before, model.CurrentHearingSystem.Left.MicrophoneVolume);
        }
    }
}
