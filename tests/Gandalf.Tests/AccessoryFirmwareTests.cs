using CyveZo.App.Accessory.Enums;
using Gandalf.Accessory.FirmwareUpdate.Helpers;
using Xunit;

namespace Gandalf.Tests
{
    public class AccessoryFirmwareTests
    {
        [Fact]
        public void BundledPackagesLoadForTheAccessoriesThatHaveOne()
        {
            Android.OS.Looper.PrepareMainLooper();
            var package = FirmwareHelper.GetFirmwarePackage(AccessoryType.Multimic);
            Assert.NotNull(package);
            Assert.True(package.IsRFUPackageDataValid());
            Assert.Equal(new System.Version(1, 1, 0), FirmwareHelper.GetFirmwareVersion(package));
            Assert.NotNull(FirmwareHelper.GetFirmwarePackage(AccessoryType.Tvstreamer));
        }

        [Fact]
        public void OtherAccessoriesHaveNoPackage()
        {
            Android.OS.Looper.PrepareMainLooper();
            Assert.Null(FirmwareHelper.GetFirmwarePackage(AccessoryType.TVConnector));
            Assert.Null(FirmwareHelper.GetFirmwareVersion(null));
        }
    }
}
