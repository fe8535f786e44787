/*
 * Settable data describing a phone for registration; RegisterMobileDeviceAsync reads its id,
 * model, manufacturer, OS version, language, PNS handle and instruments.
 */
using System.Collections.Generic;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.XPlatform.CloudAgentMobile.Models
{
    /// <summary>
    /// A phone and its hearing instruments, as registered with the cloud.
    /// </summary>
    public class MobileDeviceWithHearingInstruments
    {
        public string DeviceID { get; set; }
        public string Language { get; set; }
        public string Manufacturer { get; set; }
        public string OSVersion { get; set; }
        public Platform Platform { get; set; }
        public string PNSHandle { get; set; }
        public string Model { get; set; }
        public string DeviceType { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new instance can be registered without instruments; null
        /// entries are skipped during registration.
        /// </summary>
        public List<HearingInstrumentDataModel> HearingInstruments { get; set; } = new List<HearingInstrumentDataModel>();
    }
}
