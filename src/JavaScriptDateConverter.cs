using System;

/// <summary>
/// Converts between DateTime and JavaScript time stamps (milliseconds since 1970-01-01). The
/// wall-clock value is kept as it is, so a local time goes out as local time and comes back the
/// same.
/// </summary>
public static class JavaScriptDateConverter
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long Convert(DateTime dateTime)
    {
        return (dateTime.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond;
    }

    public static DateTime Convert(long javaScriptTime)
    {
        return Epoch.AddMilliseconds(javaScriptTime);
    }
}
