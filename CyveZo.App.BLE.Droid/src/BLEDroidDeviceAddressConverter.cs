/*
 * Maps a Bluetooth device address into a Guid and back again. The six address bytes fill the first
 * bytes of the Guid, and the remaining bytes are copied from a fixed table.
 */
using System;
using Android.Bluetooth;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Text;

namespace CyveZo.App.BLE.Droid;

public static class BLEDroidDeviceAddressConverter
{
    private static readonly byte[] BASE_UUID =
    [
        0x0E, 0x02, 0xD9, 0xE6, 0x37, 0x1A, 0x4E, 0x25,
        0x8B, 0x93, 0x6A, 0x9D, 0xA9, 0x77, 0x3E, 0xF9
    ];
    public static Guid DeviceToUuid(BluetoothDevice device)
    {
        var address = device.Address!;
        var mac = new byte[16];
        var position = 0;
        var cols = Regex.Split(address, ":");
        foreach(var col in cols)
        {
            // Each colon-separated hex field fills the next byte. For "AA:BB:CC:DD:EE:FF", bytes
            // 0–5 become AA through FF, and the copy below fills bytes 6–15 from BASE_UUID.
            mac[position++] = byte.Parse(col, NumberStyles.HexNumber);
        }
        Array.Copy(BASE_UUID, position, mac, position, mac.Length - position);
        return new Guid(mac);
    }
    
    public static string GuidToAddress(Guid identifier)
    {
        // Guid(byte[]) and ToByteArray use the same byte order, so reading bytes 0–5 here recovers
        // the address that DeviceToUuid stored.
        var array = identifier.ToByteArray();
        StringBuilder sb = new();
        for(var i = 0; i < 6; ++i)
        {
            if (sb.Length > 0)
            {
                sb.Append(":");
            }
            sb.Append(array[i].ToString("X2"));
        }
        return sb.ToString();
    }
}
