using System;
using System.Linq;

namespace Dorlevex.Utils
{
    public enum DateRuComponent
    {
        Year,
        Month,
        MonthLowerCaseText,
        DayOfMonth,
        Hour,
        Minute,
        Second
    }

    public static class DateRuFormatter
    {
        private static readonly string[] Months = new[]
                                                      {
                                                          "январь", "февраль", "март", "апрель", "май", "июнь", "июль",
                                                          "август", "сентябрь", "октябрь", "ноябрь", "декабрь"
                                                      };
        private static readonly string[] Days = new[]
                                                    {
                                                        "понедельник", "вторник", "среда", "четверг", "пятница",
                                                        "суббота", "воскресенье"
                                                    };

        public static string ToRuString(this DateTime date, string formatString, params DateRuComponent[] components)
        {
            var values = components == null
                             ? new object[] { }
                             : components.Select(c => date.GetDateComponent(c)).ToArray();
            if (formatString == null)
                return null;
            return string.Format(formatString, values);
        }

        private static object GetDateComponent(this DateTime date, DateRuComponent component)
        {
            switch (component)
            {
                case DateRuComponent.Year:
                    return date.Year;
                case DateRuComponent.Month:
                    return date.Month;
                case DateRuComponent.MonthLowerCaseText:
                    return Months[date.Month - 1];
                case DateRuComponent.DayOfMonth:
                    return date.Day;
                case DateRuComponent.Hour:
                    return date.Hour;
                case DateRuComponent.Minute:
                    return date.Minute;
                case DateRuComponent.Second:
                    return date.Second;
            }
            return null;
        }
    }
}
