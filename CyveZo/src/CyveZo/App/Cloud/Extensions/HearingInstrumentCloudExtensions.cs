/*
 * Converts a hearing instrument to HearingInstrumentInfo, converts info to the cloud's
 * HearingInstrumentDataModel, and rebuilds info from a data model. Left and right map one to one,
 * while Mono on the app side matches Both on the cloud side. Every conversion returns null for
 * null input.
 */
using System;
using System.Globalization;
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.Common;

namespace CyveZo.App.Cloud.Extensions
{
    /// <summary>
    /// Converts hearing instruments into the forms the cloud registers them in.
    /// </summary>
    public static class HearingInstrumentCloudExtensions
    {
        public static Earside ToCloudEarSide(this HearingInstrumentSide side)
        {
            // Any side other than Left or Right becomes Mono.
            return side switch
            {
                HearingInstrumentSide.Left => Earside.Left,
                HearingInstrumentSide.Right => Earside.Right,
                _ => Earside.Mono,
            };
        }

        public static HearingInstrumentInfo ToInfo(this IHearingInstrument hearingInstrument)
        {
            if (hearingInstrument == null)
            {
                return null;
            }

            var info = hearingInstrument.Info;
            // The parse result is not checked: "123" gives 123, while a null id or "12a" gives 0.
            ulong.TryParse(hearingInstrument.LastFittedId, NumberStyles.Integer, CultureInfo.InvariantCulture, out var lastFittedId);

            // Missing Info leaves the Bluetooth address and brand id at 0, and the firmware and
            // name null.
            return new HearingInstrumentInfo
            {
                HIID = hearingInstrument.HIID,
                BluetoothAddress = info?.BluetoothAddress ?? 0,
                EarSide = hearingInstrument.Side.ToCloudEarSide(),
                LastFittedId = lastFittedId,
                FirmwareVersion = info?.FirmwareRevision,
                DeviceName = info?.DeviceName,
                BrandId = info?.PrivateLabelId ?? 0,
                IsRFTEnabled = hearingInstrument.IsRFTEnabled,
                IsRFUEnabled = hearingInstrument.IsRFUEnabled,
            };
        }

        public static HearingInstrumentDataModel ToHIDataModel(this IHearingInstrument hearingInstrument)
        {
            // Chains the two conversions. ToInfo returns a value for any instrument, so only a
            // null instrument gives null.
            return hearingInstrument?.ToInfo().ToHIDataModel();
        }

        public static HearingInstrumentDataModel ToHIDataModel(this HearingInstrumentInfo info)
        {
            if (info == null)
            {
                return null;
            }

            // Only the first six bytes of the address are kept, which are the low 48 bits on a
            // little-endian machine; 0x112233445566 gives bytes 66 55 44 33 22 11, then Base64.
            // Mono becomes Both.
            return new HearingInstrumentDataModel
            {
                HIID = info.HIIDAsString,
                BTAddress = Convert.ToBase64String(BitConverter.GetBytes(info.BluetoothAddress), 0, 6),
                EarSide = info.EarSide == Earside.Left ? EarSide.Left : info.EarSide == Earside.Right ? EarSide.Right : EarSide.Both,
                DeviceName = info.DeviceName,
                BrandId = info.BrandId,
                CustomerCode = info.CustomerCode,
                FirmwareVersion = info.FirmwareVersion,
                LastFittedID = info.LastFittedId,
                IsRFTEnabled = info.IsRFTEnabled,
                IsRFUEnabled = info.IsRFUEnabled,
            };
        }

        public static HearingInstrumentInfo ToInfo(this HearingInstrumentDataModel model)
        {
            if (model == null)
            {
                return null;
            }

            // HIID is Base64-decoded, and an empty one stays null; cloud sides other than Left and
            // Right become Mono.
            var info = new HearingInstrumentInfo
            {
                HIID = string.IsNullOrEmpty(model.HIID) ? null : Convert.FromBase64String(model.HIID),
                EarSide = model.EarSide == EarSide.Left ? Earside.Left : model.EarSide == EarSide.Right ? Earside.Right : Earside.Mono,
                DeviceName = model.DeviceName,
                BrandId = model.BrandId,
                CustomerCode = model.CustomerCode,
                FirmwareVersion = model.FirmwareVersion,
                LastFittedId = model.LastFittedID,
                IsRFTEnabled = model.IsRFTEnabled,
                IsRFUEnabled = model.IsRFUEnabled,
            };

            // The six decoded bytes fill the low end of an eight-byte buffer whose top two bytes
            // stay zero, undoing the encoding above. A value that decodes to fewer than six bytes
            // throws.
            if (!string.IsNullOrEmpty(model.BTAddress))
            {
                var address = new byte[8];
                Convert.FromBase64String(model.BTAddress).AsSpan(0, 6).CopyTo(address);
                info.BluetoothAddress = BitConverter.ToUInt64(address, 0);
            }

            return info;
        }
    }
}
