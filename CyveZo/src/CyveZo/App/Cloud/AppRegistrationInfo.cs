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
    /// What the app registers with the cloud: the phone and the user's hearing instruments, the
    /// paired ones of the current hearing system whenever they are read (the app keeps and sends
    /// again the registration it made at its start, after a pairing too).
    /// </summary>
    public class AppRegistrationInfo
    {
        private IHearingModel _hearingModel;

        public IDeviceInfo DeviceInfo { get; set; }

        public IHearingInstrument HILeft => Paired(HearingInstrumentSide.Left);

        public IHearingInstrument HIRight => Paired(HearingInstrumentSide.Right);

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
        public static async Task<AppRegistrationInfo> CreateAsync(IDeviceInfo deviceInfo) =>
            new AppRegistrationInfo { DeviceInfo = deviceInfo, _hearingModel = await Singleton.Get<IHearingModel>() };

        private IHearingInstrument Paired(HearingInstrumentSide side) =>
            (_hearingModel?.CurrentHearingSystem?.GetPairedHearingInstruments() ?? new List<IHearingInstrument>()).FirstOrDefault(i => i.Side == side);
    }
}
