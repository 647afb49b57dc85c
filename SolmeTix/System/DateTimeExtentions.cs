using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DateTimeExtentions
    {
        #region Квартал

        /// <summary>
        /// Получить номер квартала
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Номер квартала</returns>
        public static int Quarter(this DateTime date)
        {
            // Months 1–3 give 1, 4–6 give 2, 7–9 give 3 and 10–12 give 4; for example, month 5
            // gives 2.
            var month = date.Month;
            if (month < 4)
                return 1;
            if (month < 7)
                return 2;
            if (month < 10)
                return 3;
            return 4;
        }

        #region PreviousMonthStart

        /// <summary>
        /// Возвращает указанную дату в месяце, предшествующем указанному.
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в месяце, предшествующем указанному</returns>
        public static DateTime PreviousMonthStart(this DateTime date)
        {
            // AddMonths clamps the day and rolls the year back. For example, month 1 of year Y
            // gives month 12 of year Y-1. The result is always day 1 at midnight, with Kind
            // Unspecified.
            var prevMonth = date.AddMonths(-1);
            // For a date in January of year 1, AddMonths(-1) throws ArgumentOutOfRangeException.
            return new DateTime(prevMonth.Year, date.AddMonths(-1).Month, 1);
        }

        #endregion

        #region NextMonthStart

        /// <summary>
        /// Возвращает указанную дату в месяце, следующем за указанным.
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в месяце, следующем за указанным</returns>
        public static DateTime NextMonthStart(this DateTime date)
        {
            // Month 12 of year Y gives month 1 of year Y+1. Dates in December of year 9999 throw.
            var nextMonth = date.AddMonths(1);
            return new DateTime(nextMonth.Year, date.AddMonths(1).Month, 1);
        }

        #endregion

        #region CurrentMonthStart

        /// <summary>
        /// Возвращает указанную дату в указанном месяце.
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в указанном месяце</returns>
        public static DateTime CurrentMonthStart(this DateTime date)
        {
            // Time of day is dropped, and the new DateTime has Kind Unspecified whatever the
            // input's Kind was.
            return new DateTime(date.Year, date.Month, 1);
        }

        #endregion

        #region CurrentQuarterStart

        /// <summary>
        /// Возвращает указанную дату в указанном квартале.
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в указанном квартале</returns>
        public static DateTime CurrentQuarterStart(this DateTime date)
        {
            var month = date.Month;
            // The year is split into halves first, then into quarters; for example, month 8 gives
            // month 7, day 1.
            if (month < 7)
            {
                if (month < 4)
                    return new DateTime(date.Year, 1, 1);
                return new DateTime(date.Year, 4, 1);
            }
            if (month < 10)
                return new DateTime(date.Year, 7, 1);
            return new DateTime(date.Year, 10, 1);
        }

        #endregion

        #region PreviousQuarterStart

        /// <summary>
        /// Возвращает указанную дату в квартале, предшествующем указанному.
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в квартале, предшествующем указанному</returns>
        public static DateTime PreviousQuarterStart(this DateTime date)
        {
            // The start is always day 1, so AddMonths never clamps here. Quarter 1 gives October 1
            // of the previous year.
            return CurrentQuarterStart(date).AddMonths(-3);
        }

        #endregion

        #region NextQuarterStart

        /// <summary>
        /// Возвращает указанную дату в квартале следующем за указанным
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в квартале следующем за указанным</returns>
        public static DateTime NextQuarterStart(this DateTime date)
        {
            // Quarter 4 gives January 1 of the next year. In year 9999 that throws.
            return CurrentQuarterStart(date).AddMonths(3);
        }

        #endregion

        #endregion

        #region Год

        #region CurrentYearStart

        /// <summary>
        /// Возвращает указанную дату в указанном году.
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в указанном году</returns>
        public static DateTime CurrentYearStart(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        #endregion

        #region NextYearStart

        /// <summary>
        /// Возвращает указанную дату в годе следующем за указанным
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в годе следующем за указанным</returns>
        public static DateTime NextYearStart(this DateTime date)
        {
            // Time and Kind are not kept. Year 9999 throws because year 10000 is out of range.
            return new DateTime(date.Year + 1, 1, 1);
        }

        #endregion

        #region PreviousYearStart

        /// <summary>
        /// Возвращает указанную дату в годе предшествующем указанному.
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в годе предшествующем указанному</returns>
        public static DateTime PreviousYearStart(this DateTime date)
        {
            // Year 1 throws because year 0 is out of range.
            return new DateTime(date.Year - 1, 1, 1);
        }

        #endregion

        #region SemiYear

        /// <summary>
        /// Возвращает указанную дату в полугодии содержащим указанный месяц
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в указанном полуодии</returns>
        public static DateTime CurrentSemiYearStart(this DateTime date)
        {
            // Months 1–6 give January 1, and months 7–12 give July 1.
            return date.Month < 7 ? new DateTime(date.Year, 1, 1) : new DateTime(date.Year, 7, 1);
        }

        /// <summary>
        /// Возвращает указанную дату в полугодии предшествующим указанному
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в полуодии предшествующим указанному</returns>
        public static DateTime PreviousSemiYearStart(this DateTime date)
        {
            // The first half of a year gives July 1 of the previous year.
            return CurrentSemiYearStart(date).AddMonths(-6);
        }

        /// <summary>
        /// Возвращает указанную дату в полугодии следующим за указанным
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Дата в полугодии следующим за указанным</returns>
        public static DateTime NextSemiYearStart(this DateTime date)
        {
            return CurrentSemiYearStart(date).AddMonths(6);
        }

        #endregion

        #endregion

        #region Неделя

        /// <summary>
        /// Получить понедельник той недели, в которой находится указанная дата
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Понедельник недели, в которой находится дата</returns>
        public static DateTime CurrentWeekStart(this DateTime date)
        {
            date = date.Date;
            // The start of the week follows the current thread culture's FirstDayOfWeek, so the
            // result changes with culture. DayOfWeek runs from 0 for Sunday to 6 for Saturday.
            var firstDay = (int) DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek;
            var day = (int) date.DayOfWeek;
            var d = day - firstDay;
            // Wraps back into 0..6. For example, with Monday first (1), a Sunday (0) gives -1,
            // which becomes 6, so the result is six days earlier.
            if (d < 0)
                d += 7;
            // date.Date keeps the input's Kind, unlike the month and year helpers.
            return date.AddDays(-d);
        }

        /// <summary>
        /// Получить понедельник недели предшествующий той, в которой находится указанная дата
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Понедельник недели предшествующий той, в которой находится дата</returns>
        public static DateTime PreviousWeekStart(this DateTime date)
        {
            // Adding or subtracting exactly 7 days keeps the same weekday that CurrentWeekStart
            // chose.
            return CurrentWeekStart(date).AddDays(-7);
        }

        /// <summary>
        /// Получить понедельник недели следующий за той, в которой находится указанная дата
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>Понедельник недели следующий за той, в которой находится дата</returns>
        public static DateTime NextWeekStart(this DateTime date)
        {
            return CurrentWeekStart(date).AddDays(7);
        }

        #endregion

        #region Day

        /// <summary>
        /// Возвращает указанную дату с установленным временем в 0:0:0 000
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Указанная дата с установленным временем в 0:0:0 000</returns>
        public static DateTime Today(this DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// Возвращает указанную дату - 1 день с установленным временем в 0:0:0 000
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Указанная дата - 1 день с установленным временем в 0:0:0 000</returns>
        public static DateTime Yesterday(this DateTime date)
        {
            // Time is cut before the shift. The day helpers keep Kind and throw only near
            // DateTime.MinValue or MaxValue.
            return date.Date.AddDays(-1);
        }

        /// <summary>
        /// Возвращает указанную дата - 2 дня с установленным временем в 0:0:0 000
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Указанная дата - 2 дня с установленным временем в 0:0:0 000</returns>
        public static DateTime BeforeYesterday(this DateTime date)
        {
            return date.Date.AddDays(-2);
        }

        /// <summary>
        /// Возвращает указанную дата + 1 день с установленным временем в 0:0:0 000
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Указанная дата + 1 день с установленным временем в 0:0:0 000</returns>
        public static DateTime Tomorrow(this DateTime date)
        {
            return date.Date.AddDays(1);
        }

        /// <summary>
        /// Возвращает указанную дата + 2 дня с установленным временем в 0:0:0 000
        /// </summary>
        /// <param name="date">Исходная дата</param>
        /// <returns>Указанная дата + 2 дня с установленным временем в 0:0:0 000</returns>
        public static DateTime AfterTomorrow(this DateTime date)
        {
            return date.Date.AddDays(2);
        }

        #endregion
    }
}
