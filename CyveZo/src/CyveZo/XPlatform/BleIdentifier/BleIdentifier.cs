using System;
using System.Linq;

namespace CyveZo.XPlatform.BleIdentifier
{
    /// <summary>
    /// What an instrument's advertised name tells about it: the price point is the first word of
    /// the name that names one (case ignored); Unknown when none does.
    /// </summary>
    public class BleIdentifier
    {
        public BleIdentifier(string deviceName)
        {
            DeviceName = deviceName ?? string.Empty;
            PricePoint = DeviceName.Split(new[] { ' ', '-', '_' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(word => Enum.TryParse(word, true, out PricePoint pricePoint) && !int.TryParse(word, out _) ? pricePoint : PricePoint.Unknown)
                .FirstOrDefault(pricePoint => pricePoint != PricePoint.Unknown);
        }

        public string DeviceName { get; }

        public PricePoint PricePoint { get; }
    }
}
