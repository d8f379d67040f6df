/*
 * Converts DateTime values between time zones and formats them for API queries and display. Some
 * methods pin the culture to en-GB, sv-SE or invariant, while the unpinned ones follow the current
 * culture. The nullable overloads return an empty string when there is no value.
 */
using FenriNix.Globalization;
using System;
using System.Globalization;

namespace FenriNix.Extensions
{
    public static class DateExtension
    {
        public static DateTime ToSwedishDateTime(this DateTime date)
        {
            try
            {
                // Europe/Stockholm is an IANA zone id. If the lookup or conversion throws, the
                // catch falls back to the device's local time.
                var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("Europe/Stockholm");
                return timeZoneInfo != null ? TimeZoneInfo.ConvertTime(date, timeZoneInfo) : date;
            }
            catch (Exception)
            {
                return date.ToLocalTime();
            }
        }

        public static DateTime ToTimeZoneDateTime(
            this DateTime date, 
            TimeZoneInfo timeZoneInfo)
        {
            // ConvertTime treats a date whose Kind is Unspecified as local time.
            return TimeZoneInfo.ConvertTime(date, timeZoneInfo);
        }

        public static string ToFlightSearchDate(this DateTime date)
        {
            var cultureInfo = new CultureInfo("en-GB");
            // Produces eight digits, for example 5 March 2021 becomes "20210305". The fixed
            // culture keeps the Gregorian calendar whatever the device's own culture is.
            return date.ToString("yyyyMMdd", cultureInfo);
        }

        public static string ToFlightAPISearchDate(this DateTime date)
        {
            var cultureInfo = new CultureInfo("en-GB");
            // For example, 5 March 2021 becomes "2021-03-05".
            return date.ToString("yyyy-MM-dd", cultureInfo);
        }

        public static string ToTalsarioDateString(this DateTime date)
        {
            return date.ToString("dd MMMM yyyy", CultureInfo.InvariantCulture);
        }

        public static string ToTalsarioDateTimeString(this DateTime date)
        {
            return date.ToString("dd MMMM yyyy - HH:mm", CultureInfo.InvariantCulture);
        }

        public static string ToTalsarioShortDateTimeString(this DateTime date)
        {
            // The quoted slashes are literal, so 5 March 2021 14:07 becomes "5/3/21 14:07".
            return date.ToString("d'/'M'/'yy HH:mm", CultureInfo.InvariantCulture);
        }

        public static string ToFlightItemDateTimeString(this DateTime? date)
        {
            // The invariant short-date pattern is month first, so 5 March 2021 gives "03/05/2021".
            return date.HasValue ? date.Value.ToString("d", CultureInfo.InvariantCulture) : "";
        }

        public static string ToTimeAndShortDateString(this DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("HH:mm dd MMM", CultureInfo.InvariantCulture) : "";
        }

        public static string ToMonthDay(this DateTime date)
        {
            return date.ToString("d MMM", CultureInfo.InvariantCulture);
        }

        public static string ToTime(this DateTime date)
        {
            return date.ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        public static string ToTime(this DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("HH:mm", CultureInfo.InvariantCulture) : "";
        }

        public static string ToTimeAndShortDate(this DateTime? date, bool swedishFormatting)
        {
            if (swedishFormatting)
                return date.HasValue ? date.Value.ToString("HH:mm  d MMM", new CultureInfo("sv-SE")) : "";
            else
            {
                return date.HasValue ? date.Value.ToString("HH:mm  d MMM", new CultureInfo("en-GB")) : "";
            }
        }

        public static string ToTimeAndDate(this DateTime? date)
        {
            // No culture is passed, so the month name follows the current culture.
            return date.HasValue ? date.Value.ToString("HH:mm  d MMMM") : "";
        }

        public static string ToLongDate(this DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("d MMMM") : "";
        }

        public static string ToLongDate(this DateTime date)
        {
            return date.ToString("d MMMM");
        }

        public static string ToArrDepDateTimeString(
            this DateTime? date,
            bool showTime,
            bool showYear = true,
            bool shortMonthFormat = false)
        {
            if (!date.HasValue)
                return "";

            return ToArrDepDateTimeString(
                date.Value,
                showTime,
                showYear,
                shortMonthFormat);
        }

        /// <summary>
        /// Builds a label from the current culture's month-day pattern "M". A date that falls today
        /// returns the localized Today word with the month-day and no year or time. When showDay is
        /// set, the abbreviated weekday precedes the month-day, and year and time are dropped.
        /// </summary>
        public static string ToArrDepDateTimeString(
            this DateTime date,
            bool showTime,
            bool showYear = true,
            bool shortMonthFormat = false,
            bool showDay = false)
        {
            var timeFormat = "";
            var year = "";
            // This value is replaced below when shortMonthFormat is set.
            var monthDayFormat = date.ToString("M");

            if (showTime)
                timeFormat = date.ToString("HH:mm");

            if (shortMonthFormat)
                monthDayFormat = date.ToString("d MMM");

            if (showYear)
                year = date.ToString("yyyy") + " ";

            //Today
            if (date.Date == DateTime.Today)
                return Strings.Today + " " + monthDayFormat.TrimEnd(new[] { '.', ',', ' ' });
            //31 maj 2020 08:45
            if (showDay) 
                return date.ToString("ddd") + " " + monthDayFormat.TrimEnd(new[] { '.', ',', ' ' });
            else
                return string.Format("{0} {1}{2}", monthDayFormat, year, timeFormat).Replace("den ", "");
        }

        public static DateTime ToDotNetDateTime(
            this DateTime date,
            long secondsSinceUnixEpoc)
        {
            // The start is midnight on 1 January 1970 UTC, so the result has Kind Utc. For
            // example, 86400 seconds gives 2 January 1970.
            var dateBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return dateBase.AddSeconds(secondsSinceUnixEpoc);
        }
    }
}
