namespace CyveZo.XPlatform.Common
{
    /// <summary>
    /// Which ear something is for. L and R are the short names of Left and Right.
    /// </summary>
    public enum EarSide
    {
        None = 0,
        Left = 1,
        L = Left,
        Right = 2,
        R = Right,
        Both = 3
    }
}
