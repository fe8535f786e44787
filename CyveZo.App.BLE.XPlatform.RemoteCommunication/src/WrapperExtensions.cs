/*
 * Converts enums from the platform BLE library into the app's contract enums. Characteristic
 * property flags are mapped bit by bit, and the library's status is collapsed into an on/off
 * manager state. XBLECharacteristic uses ToCharProperties for its Properties value.
 */
using CyveZo.XPlatform.Ble.Contracts;

namespace CyveZo.App.BLE.XPlatform.RemoteCommunication
{
    public static class WrapperExtensions
    {
        /// <summary>
        /// Starts from an empty flag set and adds the matching contract flag for each of the eight
        /// library flags that are present. For example, READ|NOTIFY becomes CharProperties
        /// READ|NOTIFY. Library flags outside these eight are dropped.
        /// </summary>
        internal static CharProperties ToCharProperties(this BLEProperty property)
        {
            CharProperties charProperties = 0;

            if (property.HasFlag(BLEProperty.PROPERTY_PCF))
            {
                charProperties |= CharProperties.PROPERTY_PCF;
            }

            if (property.HasFlag(BLEProperty.PROPERTY_BROADCAST))
            {
                charProperties |= CharProperties.PROPERTY_BROADCAST;
            }

            if (property.HasFlag(BLEProperty.PROPERTY_RELIABLE_WRITES))
            {
                charProperties |= CharProperties.PROPERTY_RELIABLE_WRITES;
            }

            if (property.HasFlag(BLEProperty.PROPERTY_INDICATE))
            {
                charProperties |= CharProperties.PROPERTY_INDICATE;
            }

            if (property.HasFlag(BLEProperty.PROPERTY_NOTIFY))
            {
                charProperties |= CharProperties.PROPERTY_NOTIFY;
            }

            if (property.HasFlag(BLEProperty.PROPERTY_READ))
            {
                charProperties |= CharProperties.PROPERTY_READ;
            }

            if (property.HasFlag(BLEProperty.PROPERTY_WRITE))
            {
                charProperties |= CharProperties.PROPERTY_WRITE;
            }

            if (property.HasFlag(BLEProperty.PROPERTY_WRITE_NO_RESPONSE))
            {
                charProperties |= CharProperties.PROPERTY_WRITE_NO_RESPONSE;
            }

            return charProperties;
        }

        /// <summary>
        /// Only BLE_STATUS_INITIALIZED maps to On. Every other library status maps to Off.
        /// </summary>
        internal static BleManagerState ToBleManagerState(this BLEState state)
        {
            if (state == BLEState.BLE_STATUS_INITIALIZED)
            {
                return BleManagerState.On;
            }
            else
            {
                return BleManagerState.Off;
            }
        }
    }
}
