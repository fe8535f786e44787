namespace CyveZo.XPlatform.BleIdentifier
{
    /// <summary>
    /// The price point (technology level) of an instrument, as its advertised name tells it.
    /// </summary>
    public enum PricePoint
    {
        Unknown,
        Standard,
        Advanced,
        Premium,
        Super
    }
}
