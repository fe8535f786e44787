using System;
using System.Globalization;

namespace CyveZo.XPlatform.HardwareExtensions
{
    /// <summary>
    /// Reads the receiver data an instrument with a receiver in the ear reports. Layout:
    /// byte 0 data version (1 is read), byte 1 status flags (bit 0 receiver attached, bit 1 side
    /// changed, bit 2 power level changed, bit 3 receiver type changed, bit 4 receiver memory
    /// checksum valid), bytes 2-5 the attached receiver (type, power level, side, length), bytes
    /// 6-9 the receiver the instrument was fitted with (same fields), bytes 10-11 a CRC-16/CCITT
    /// (initial value 0xFFFF) of bytes 0-9, least significant byte first.
    /// </summary>
    public static class ReceiverDataParser
    {
        public const int DataLength = 12;
        public const byte SupportedVersion = 1;

        /// <exception cref="NotSupportedException">The data is missing or too short.</exception>
        /// <exception cref="CrcVerificationException">The checksum does not match the data.</exception>
        public static ReceiverInEarParseResult Parse(this byte[] data)
        {
            if (data == null || data.Length < DataLength)
                throw new NotSupportedException("Receiver data must hold " + DataLength + " bytes");

            var expected = (ushort)(data[10] | (data[11] << 8));
            var actual = Crc16(data, 0, 10);
            if (expected != actual)
                throw new CrcVerificationException(expected, actual);

            var flags = data[1];
            var status = new ReceiverStatus(
                isReceiverAttached: (flags & 0x01) != 0,
                isCRCValid: (flags & 0x10) != 0,
                isRomVersionSupported: data[0] == SupportedVersion,
                isSideChanged: (flags & 0x02) != 0,
                isPowerLevelChanged: (flags & 0x04) != 0,
                isReceiverTypeChanged: (flags & 0x08) != 0);

            var current = status.IsReceiverAttached ? new ReceiverData(data[2], data[3], data[4], data[5]) : null;
            var fitted = new ReceiverData(data[6], data[7], data[8], data[9]);
            return new ReceiverInEarParseResult(status, current, fitted);
        }

        public static ushort Crc16(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }
    }

    public class ReceiverInEarParseResult
    {
        public ReceiverInEarParseResult(ReceiverStatus status, ReceiverData currentReceiverData, ReceiverData fittedReceiverData)
        {
            Status = status;
            CurrentReceiverData = currentReceiverData;
            FittedReceiverData = fittedReceiverData;
        }

        public ReceiverStatus Status { get; }

        /// <summary>
        /// The attached receiver; null when none is attached.
        /// </summary>
        public ReceiverData CurrentReceiverData { get; }

        public ReceiverData FittedReceiverData { get; }
    }

    public class ReceiverStatus
    {
        public ReceiverStatus(bool isReceiverAttached, bool isCRCValid, bool isRomVersionSupported, bool isSideChanged, bool isPowerLevelChanged, bool isReceiverTypeChanged)
        {
            IsReceiverAttached = isReceiverAttached;
            IsCRCValid = isCRCValid;
            IsRomVersionSupported = isRomVersionSupported;
            IsSideChanged = isSideChanged;
            IsPowerLevelChanged = isPowerLevelChanged;
            IsReceiverTypeChanged = isReceiverTypeChanged;
        }

        public bool IsReceiverAttached { get; }
        public bool IsCRCValid { get; }
        public bool IsRomVersionSupported { get; }
        public bool IsSideChanged { get; }
        public bool IsPowerLevelChanged { get; }
        public bool IsReceiverTypeChanged { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "Attached: {0}\nCRC valid: {1}\nROM version supported: {2}\nSide changed: {3}\nPower level changed: {4}\nReceiver type changed: {5}",
            IsReceiverAttached, IsCRCValid, IsRomVersionSupported, IsSideChanged, IsPowerLevelChanged, IsReceiverTypeChanged);
    }

    public class ReceiverData
    {
        public ReceiverData(byte receiverType, byte powerLevel, byte side, byte length)
        {
            ReceiverType = receiverType;
            PowerLevel = powerLevel;
            Side = side;
            Length = length;
        }

        public byte ReceiverType { get; }
        public byte PowerLevel { get; }

        /// <summary>
        /// 0 left, 1 right.
        /// </summary>
        public byte Side { get; }
        public byte Length { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "Type: {0}\nPower level: {1}\nSide: {2}\nLength: {3}", ReceiverType, PowerLevel, Side == 0 ? "Left" : "Right", Length);
    }

    /// <summary>
    /// The receiver data's checksum does not match its content.
    /// </summary>
    public class CrcVerificationException : Exception
    {
        public CrcVerificationException(ushort expected, ushort actual)
            : base(string.Format(CultureInfo.InvariantCulture, "Receiver data checksum 0x{0:X4} does not match 0x{1:X4}", expected, actual))
        {
            Expected = expected;
            Actual = actual;
        }

        public ushort Expected { get; }
        public ushort Actual { get; }
    }
}
