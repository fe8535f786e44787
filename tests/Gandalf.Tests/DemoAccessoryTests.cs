using System.IO;
using System.Linq;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Accessory.Managers;
using Gandalf.Accessory.Demo;
using Persistence;
using Xunit;

namespace Gandalf.Tests
{
    public class DemoAccessoryTests
    {
        /// <summary>The demo configuration as App hands it to the hearing model factory.</summary>
        private sealed class EmbeddedDemoConfiguration : CyveZo.App.Model.IDemoModeConfiguration
        {
            public CyveZo.App.Model.DemoModeConfiguration Configuration { get; } = CyveZo.App.Model.DemoModeConfiguration.LoadDemoModeConfiguration(
                new StreamReader(typeof(Resources.Strings).Assembly.GetManifestResourceStream("Resources.DemoModeConfiguration.json")).ReadToEnd());

            public CyveZo.App.Model.DemoModeProgramNameTranslator Translator => new CyveZo.App.Model.DemoModeProgramNameTranslator((id, accessory) => null);
        }

        [Fact]
        public void DemoAccessoriesComeFromTheDemoConfiguration()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var accessories = new AccessoryManager(new PersistenceManager(folder));
            var model = new CyveZo.App.Model.HearingModelFactory(false, true, new EmbeddedDemoConfiguration(), new CyveZo.App.Model.HearingInstrumentCheckerFactory());
            var hearingModel = (CyveZo.App.Model.IHearingModel)model.CreateInstance().Result;
            hearingModel.DemoMode = true;
            IDemoAccessoryManager demo = new DemoAccessoryManager(accessories, hearingModel);

            Assert.True(demo.DemoDevicesAvailable);
            demo.InitDemoDevices();
            Assert.Equal(2, accessories.StoredDevices().Count);

            // An unpaired demo accessory of a type is offered for pairing until it is stored.
            var unpaired = demo.GetFirstAvailableUnpairedDemoBleDevice(AccessoryType.TVConnector);
            Assert.NotNull(unpaired);
            Assert.Null(demo.GetFirstAvailableUnpairedDemoBleDevice(AccessoryType.Tvstreamer));

            demo.RemoveAllDemoDevices();
            Assert.Empty(accessories.StoredDevices());
        }
    }
}
