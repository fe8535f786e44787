/*
 * Turns hearing-instrument identity data into Base64 strings, taking either the model or the cloud
 * info type. The IHearingInstrument overloads delegate to the instrument's Info. Both info types
 * use identical encoding code.
 */
using System;
using CyveZo.App.Model;
using CyveZo.XPlatform.Helpers;

namespace Gandalf.Extensions
{
    internal static class CloudExtensions
    {
        #region HearingInstrumentInfo Extensions

        public static string GetCloudBluetoothAddress(this IHearingInstrument hearingInstrument)
        {
            return hearingInstrument.Info.GetCloudBluetoothAddress();
        }

        public static string GetCloudBluetoothAddress(this CyveZo.App.Model.HearingInstrumentInfo info)
        {
            // GetBytes uses host byte order, and Resize keeps the first six bytes. For a 64-bit
            // value on a little-endian host, 0x0000AABBCCDDEEFF gives FF EE DD CC BB AA 00 00, and
            // the two high zero bytes are dropped.
            byte[] bdaRightAligned = BitConverter.GetBytes(info.BluetoothAddress);
            Array.Resize(ref bdaRightAligned, 6);
            return ConversionHelpers.GetBase64StringFromBytes(bdaRightAligned);
        }

        public static string GetCloudBluetoothAddress(this CyveZo.App.Cloud.HearingInstrumentInfo info)
        {
            // Same encoding as the model overload, so both info types yield equal strings for
            // equal addresses.
            byte[] bdaRightAligned = BitConverter.GetBytes(info.BluetoothAddress);
            Array.Resize(ref bdaRightAligned, 6);
            return ConversionHelpers.GetBase64StringFromBytes(bdaRightAligned);
        }

        public static string GetCloudHIID(this IHearingInstrument hearingInstrument)
        {
            return hearingInstrument.Info.GetCloudHIID();
        }

        public static string GetCloudHIID(this CyveZo.App.Model.HearingInstrumentInfo info)
        {
            // The HIID bytes are encoded unchanged.
            return ConversionHelpers.GetBase64StringFromBytes(info.HIID);
        }

        public static string GetCloudHIID(this CyveZo.App.Cloud.HearingInstrumentInfo info)
        {
            return ConversionHelpers.GetBase64StringFromBytes(info.HIID);
        }

        #endregion
    }
}
