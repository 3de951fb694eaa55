/*
 * Extension helpers for parsing fixed-format date text, dropping or replacing the time of day,
 * finding month boundaries, iterating days and naming months. Parsing and OnlyDate without a
 * culture use one culture captured when the class is first used. CreateDateTime is the shared core
 * of both FillTime overloads, which only choose where the time of day comes from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Veltatec.Base.Utils
{
    public static class DateTimeUtils
    {
        /// <summary>
        /// Read once at type initialization from whichever thread first touches the class, so later
        /// culture changes on any thread are not seen by the overloads that use it.
        /// </summary>
        private static readonly CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;

        public static bool DateTimeTryParse(this string text, string format, CultureInfo culture, out DateTime dateTime)
        {
            // This is an exact match with DateTimeStyles.None, so surrounding whitespace or any
            // departure from format returns false and leaves dateTime at its default.
            return DateTime.TryParseExact(text, format, culture, DateTimeStyles.None, out dateTime);
        }

        public static bool DateTimeTryParse(this string text, string format, out DateTime dateTime)
        {
            return text.DateTimeTryParse(format, currentCulture, out dateTime);
        }

        public static bool DateTimeTryParse(this string text, string format)
        {
            return text.DateTimeTryParse(format, currentCulture, out _);
        }

        public static bool DateTimeTryParse(this string text)
        {
            // The default format expects eight digits, day then month then a four-digit year, with
            // no separators.
            return text.DateTimeTryParse("ddMMyyyy");
        }

        public static DateTime OnlyDate(this DateTime dateTime)
        {
            // The value round-trips through text with the same culture both ways, so the
            // separators match. The 0 characters are copied literally, which gives midnight of the
            // same day with Kind Unspecified.
            return DateTime.ParseExact(dateTime.ToString("dd/MM/yyyy 00:00:00", currentCulture), "dd/MM/yyyy 00:00:00", currentCulture);
        }

        public static DateTime OnlyDate(this DateTime dateTime, CultureInfo culture)
        {
            return DateTime.ParseExact(dateTime.ToString("dd/MM/yyyy 00:00:00", culture), "dd/MM/yyyy 00:00:00", culture);
        }

        public static DateTime? CreateDateTime(DateTime? dateTimeParam, TimeSpan? timeParam)
        {
            if (!dateTimeParam.HasValue) return null;

            var d = Convert.ToDateTime(dateTimeParam);
            var t = timeParam ?? DateTime.Now.TimeOfDay;
            // Only the hour, minute and second components of t are used. Milliseconds are dropped,
            // and the days of a TimeSpan of 1.02:30 are ignored, giving 02:30:00 on d's date.
            return new DateTime(d.Year, d.Month, d.Day, t.Hours, t.Minutes, t.Seconds);
        }

        public static DateTime? FillTime(this DateTime dateTimeOrigin, DateTime? dateTimeParam = null)
        {
            return FillTime((DateTime?)dateTimeOrigin, dateTimeParam);
        }

        public static DateTime? FillTime(this DateTime? dateTimeOrigin, DateTime? dateTimeParam = null)
        {
            // Only d's time of day is kept and the origin's date is used, so a null origin returns
            // null.
            var d = dateTimeParam ?? DateTime.Now;
            return CreateDateTime(dateTimeOrigin, d.TimeOfDay);
        }

        public static DateTime GetMonthFirstDayDate(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        public static DateTime GetMonthLastDayDate(this DateTime dateTime)
        {
            // Moving to the first of the next month and stepping back one day handles every month
            // length, so a leap-year February yields its 29th.
            return new DateTime(dateTime.Year, dateTime.Month, 1).AddMonths(1).AddDays(-1);
        }

        public static int GetLastDay(int ano, int mes)
        {
            var date = new DateTime(ano, mes, 1).AddMonths(1).AddDays(-1);
            return date.Day;
        }

        public static DateTime GetLastMoment(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59);
        }

        public static IEnumerable<DateTime> IterateDays(this DateTime initial, DateTime final)
        {
            // Both ends are inclusive and times are ignored. An initial later than final yields
            // nothing, and nothing runs until the sequence is enumerated.
            for (var day = initial.Date; day.Date <= final.Date; day = day.AddDays(1))
                yield return day;
        }

        public static string GetMesExtenso(int mes)
        {
            switch (mes)
            {
                case 1: return "Jan";
                case 2: return "Fev";
                case 3: return "Mar";
                case 4: return "Abr";
                case 5: return "Mai";
                case 6: return "Jun";
                case 7: return "Jul";
                case 8: return "Ago";
                case 9: return "Set";
                case 10: return "Out";
                case 11: return "Nov";
                case 12: return "Dez";
                default: return string.Empty;
            }
        }

        public static double GetDaysBetween(DateTime dataInicial, DateTime dataFinal)
        {
            // The result is fractional and signed: 36 hours apart gives 1.5, and a dataFinal
            // before dataInicial gives a negative value.
            return (dataFinal - dataInicial).TotalDays;
        }
    }
}
