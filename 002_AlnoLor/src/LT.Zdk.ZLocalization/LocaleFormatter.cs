using System;
using System.Globalization;

namespace LT.Zdk.ZLocalization
{
    /// <summary>
    /// Formats durations and numbers for display.
    /// </summary>
    public static class LocaleFormatter
    {
        /// <summary>
        /// Seconds as "hh:mm:ss"; without hours the minutes run on ("62:05"), without seconds it
        /// ends at the minutes ("01:02").
        /// </summary>
        public static string formatDuration(long seconds, bool showHours, bool showSeconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            long minutes = seconds / 60;
            string text = showHours
                ? string.Format("{0:00}:{1:00}", minutes / 60, minutes % 60)
                : string.Format("{0:00}", minutes);
            if (showSeconds)
            {
                text += string.Format(":{0:00}", seconds % 60);
            }
            return text;
        }

        /// <summary>
        /// style "number" groups thousands ("12,345"); abbreviate shortens to K and M ("12.3K").
        /// </summary>
        public static string formatNumber(double value, string style, bool abbreviate)
        {
            string suffix = string.Empty;
            if (abbreviate && Math.Abs(value) >= 1000000)
            {
                value /= 1000000;
                suffix = "M";
            }
            else if (abbreviate && Math.Abs(value) >= 1000)
            {
                value /= 1000;
                suffix = "K";
            }
            string format = style == "number" ? (suffix.Length > 0 ? "#,0.#" : "#,0") : "G";
            return value.ToString(format, CultureInfo.InvariantCulture) + suffix;
        }
    }
}
