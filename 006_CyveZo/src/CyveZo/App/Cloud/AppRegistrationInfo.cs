using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Cloud.Extensions;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// What the app registers with the cloud: the phone and the user's hearing instruments.
    /// </summary>
    public class AppRegistrationInfo
    {
        public IDeviceInfo DeviceInfo { get; set; }

        public IHearingInstrument HILeft { get; set; }

        public IHearingInstrument HIRight { get; set; }

        public HearingInstrumentInfo HILeftInfo => HILeft?.ToInfo();

        public HearingInstrumentInfo HIRightInfo => HIRight?.ToInfo();

        public HearingInstrumentDataModel HILeftModel => HILeft?.ToHIDataModel();

        public HearingInstrumentDataModel HIRightModel => HIRight?.ToHIDataModel();

        public IEnumerable<IHearingInstrument> HearingInstruments => new[] { HILeft, HIRight }.Where(i => i != null);

        public IEnumerable<HearingInstrumentInfo> HearingInstrumentInfos => HearingInstruments.Select(i => i.ToInfo());

        /// <summary>
        /// The registration of this phone with the paired instruments of the current hearing
        /// system.
        /// </summary>
        public static async Task<AppRegistrationInfo> CreateAsync(IDeviceInfo deviceInfo)
        {
            var hearingSystem = (await Singleton.Get<IHearingModel>()).CurrentHearingSystem;
            var paired = hearingSystem?.GetPairedHearingInstruments() ?? new List<IHearingInstrument>();

            return new AppRegistrationInfo
            {
                DeviceInfo = deviceInfo,
                HILeft = paired.FirstOrDefault(i => i.Side == HearingInstrumentSide.Left),
                HIRight = paired.FirstOrDefault(i => i.Side == HearingInstrumentSide.Right),
            };
        }
    }
}
