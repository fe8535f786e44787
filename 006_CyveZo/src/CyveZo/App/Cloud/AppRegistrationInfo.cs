using System.Collections.Generic;
using System.Linq;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// What the app registers with the cloud: the phone and the user's hearing instruments.
    /// </summary>
    public partial class AppRegistrationInfo
    {
        public IDeviceInfo DeviceInfo { get; set; }

        public HearingInstrumentInfo HILeftInfo { get; set; }

        public HearingInstrumentInfo HIRightInfo { get; set; }

        public HearingInstrumentDataModel HILeftModel { get; set; }

        public HearingInstrumentDataModel HIRightModel { get; set; }

        public IEnumerable<HearingInstrumentInfo> HearingInstrumentInfos => new[] { HILeftInfo, HIRightInfo }.Where(i => i != null);
    }
}
