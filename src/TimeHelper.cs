using System;

/// <summary>
/// Countdown and time text helpers; all "now" values come from GlobalAppData, so results follow its
/// corrected clock rather than the raw device clock.
/// </summary>
public static class TimeHelper {
    public static int GetSecondsUntilTargetTime( string targetTime ) {
        DateTime targetingTime = DateTime.Parse( targetTime );
        DateTime now = GlobalAppData.instance.GetCorrectedLocalTime();
        // Casting truncates toward zero, so 1.9 s left gives 1 and a past target gives a negative
        // number.
        return (int)targetingTime.Subtract( now ).TotalSeconds;
    }

    public static int GetSecondsUntilTargetTime( DateTime targetTime ) {
        DateTime now = GlobalAppData.instance.GetCorrectedLocalTime();
        return (int)targetTime.Subtract( now ).TotalSeconds;
    }

    public static DateTime ParseStringToTime( string time, bool useServertime = false ) {
        // Use local time zone time by deleting the time zone identifier... (is ZULU)
        if( useServertime && time[ time.Length - 1 ] == 'Z' )
            time = time.Remove( time.Length - 1 );

        return DateTime.Parse( time );
    }

    public static bool TimeIsInFuture( DateTime time ) {
        DateTime now = GlobalAppData.instance.GetCorrectedLocalTime();
        return time > now;
    }

    public static string GetFormattedTimeRemaining( DateTime targetTime ) {
        DateTime currentTime = GlobalAppData.instance.GetCorrectedLocalTime();
        TimeSpan timeUntilTargetTime = targetTime.Subtract( currentTime );

        return GetFormattedTimeRemaining( timeUntilTargetTime );
    }

    public static string GetRemainingTimeString( DateTime endTime ) {
        // Measured against server time, unlike GetFormattedTimeRemaining, which uses corrected
        // local time.
        TimeSpan time = endTime - GlobalAppData.instance.GetServerTime();
        return GetTimeString( time );
    }

    /// <summary>
    /// Uses D:H:M:S, which is very technical.
    /// </summary>
    /// <returns>String in the form of D:H:M:S</returns>
    /// <param name="span">The target time is calculated with this TimeSpan</param>
    public static string GetFormattedTimeRemaining( TimeSpan span ) {
        // The day field appears only when Days > 0, e.g. 1 day 2 h 3 min 4 s gives "01:02:03:04",
        // while 2 h 3 min 4 s gives "02:03:04".
        string representation = ( span.Days > 0 )
            ? span.Days.ToString( "00" ) + ":"
            : string.Empty;

        // Negative spans give negative components, so a past target does not format as zero.
        representation += span.Hours.ToString( "00" ) + ":"
            + span.Minutes.ToString( "00" ) + ":" + span.Seconds.ToString( "00" );

        return representation;
    }

    /// <summary>
    /// Returns a string in the form of "xD xH"
    /// </summary>
    /// <returns>String in the form of 'xD xH'.</returns>
    /// <param name="span">Span used to calcualte the string</param>
    public static string GetTimeString( TimeSpan span ) {
        string representation = string.Empty;

        // Shows only the two largest units, e.g. 1 day 5 h 30 min gives "1D 5H" and 45 min 10 s
        // gives "45M 10S".
        if( span.Days > 0 ) {
            representation += span.Days + "D " + span.Hours + "H";
        }
        else if( span.Hours > 0 ) {
            representation += span.Hours + "H " + span.Minutes + "M";
        }
        else
            representation += span.Minutes + "M " + span.Seconds + "S";

        return representation;
    }
}
