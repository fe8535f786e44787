namespace Gandalf.Droid.Extensions;

public static class DateTimeExtensions
{
    /// <summary>
    /// A local time as Unix time, in seconds.
    /// </summary>
    public static long FromLocalToUnixTime(this DateTime localTime)
    {
        return new DateTimeOffset(localTime).ToUnixTimeSeconds();
    }
}
