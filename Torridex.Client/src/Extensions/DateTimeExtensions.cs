/*
 * Converts DateTime to and from the round-trip text form, so a value survives storage unchanged,
 * including its Kind.
 */
using System;
using System.Globalization;

namespace Torridex.Client
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// ISO 8601 形式（往返不失精度）。
        /// </summary>
        public static string ToIsoString(this DateTime time)
        {
            return time.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// ToIsoString 写成的时间读回 DateTime。
        /// </summary>
        public static DateTime ToDateTime(this string text)
        {
            // RoundtripKind restores the Kind recorded in the text; for example, text ending in Z
            // reads back as a UTC value.
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
