/*
 * Keeps time as whole Unix seconds in UTC and gets the server's clock by adding one stored offset
 * to the device clock. setServerTime sets that offset, and ServerTimeUnix, getServerTime,
 * CountDownTime and SecondsUntil all read through it, so until the first call they follow the
 * device clock. The formatters split a count of seconds into days, hours, minutes and seconds.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>Unix times, the server's clock (its offset from this device's clock) and time texts.</summary>
public static class SVTime
{
    public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Server clock minus device clock, in seconds.</summary>
    static long serverOffset;

    public static long toTimeUnix(DateTime time)
    {
        // Local and Unspecified times are both taken as local and converted; the cast then drops
        // fractional seconds, so 10.9 seconds past the epoch gives 10.
        if (time.Kind != DateTimeKind.Utc)
        {
            time = time.ToUniversalTime();
        }
        return (long)(time - Epoch).TotalSeconds;
    }

    public static long CurrentUnix()
    {
        return toTimeUnix(DateTime.UtcNow);
    }

    public static long ServerTimeUnix()
    {
        return CurrentUnix() + serverOffset;
    }

    /// <summary>Takes the server's time in milliseconds since the epoch.</summary>
    public static void setServerTime(long milliseconds)
    {
        // Milliseconds are cut to whole seconds: a server time of 5,000,000 ms with the device at
        // 4,990 s gives an offset of 10.
        serverOffset = milliseconds / 1000 - CurrentUnix();
    }

    public static DateTime getServerTime()
    {
        // In the device's time zone; CountDownTime subtracts it directly, so its endTime must be a
        // local time too.
        return Epoch.AddSeconds(ServerTimeUnix()).ToLocalTime();
    }

    public static DateTime getLocalTime()
    {
        return DateTime.Now;
    }

    public static double CountDownTime(DateTime endTime)
    {
        return (endTime - getServerTime()).TotalSeconds;
    }

    public static long SecondsUntil(long unixTime)
    {
        return unixTime - ServerTimeUnix();
    }

    /// <summary>"hh:mm:ss".</summary>
    public static string SecondsAsFormattedNormal(int seconds)
    {
        // Negative input shows as "00:00:00", and hours do not wrap into days, so 90061 gives
        // "25:01:01".
        seconds = Math.Max(0, seconds);
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>"1d 2h 3m 4s": the units named in format, at most maxUnits of them, zero units left out.</summary>
    public static string SecondsAsFormattedString(int seconds, int maxUnits = int.MaxValue, string format = "dhms")
    {
        return Format(seconds, maxUnits, format, new string[] { "d", "h", "m", "s" });
    }

    public static string SecondsAsFormattedStringNew(int seconds, SystemLanguage language)
    {
        return Format(seconds, int.MaxValue, "dhms", Units(language));
    }

    public static string SecondsAsFormattedStringShort(int seconds, SystemLanguage language)
    {
        return Format(seconds, 2, "dhms", Units(language));
    }

    static string[] Units(SystemLanguage language)
    {
        if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
        {
            return new string[] { "天", "小时", "分", "秒" };
        }
        return new string[] { "d", "h", "m", "s" };
    }

    static string Format(int seconds, int maxUnits, string format, string[] units)
    {
        seconds = Math.Max(0, seconds);
        // 90061 gives [1, 1, 1, 1].
        int[] values = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
        string letters = "dhms";
        StringBuilder sb = new StringBuilder();
        int shown = 0;
        for (int i = 0; i < 4 && shown < maxUnits; i++)
        {
            // A unit is skipped when format leaves it out or its value is zero, except seconds
            // while nothing has been shown yet. After the first shown unit, every skipped unit
            // still uses up one of maxUnits, so with maxUnits 2, 86401 seconds gives "1d" rather
            // than "1d 1s".
            if (format.IndexOf(letters[i]) < 0 || (values[i] == 0 && (shown > 0 || i < 3)))
            {
                if (shown > 0) shown++;
                continue;
            }
            if (sb.Length > 0) sb.Append(' ');
            sb.Append(values[i]).Append(units[i]);
            shown++;
        }
        if (sb.Length == 0)
        {
            // Reached when nothing was shown: 30 seconds with format "dhm" gives "0m".
            sb.Append(0).Append(units[format.IndexOf('s') >= 0 ? 3 : 2]);
        }
        return sb.ToString();
    }
}
