using System;

namespace Dorlevex.Utils
{
    public static class SignificantRound
    {
        /// <summary>
        /// Округлить число до n значащих цифр
        /// </summary>
        /// <param name="value">Число</param>
        /// <param name="significantDigits">Количество значащих цифр</param>
        /// <returns>Округленное значение в decimal</returns>
        public static decimal Round(decimal value, int significantDigits)
        {
            if (value == 0)
                return 0;

            int order = Math.Min(0, (int) Math.Ceiling(Math.Log10((double) Math.Abs(value))));
            return decimal.Round(value, significantDigits - order);
        }

        /// <summary>
        /// Округлить число до n значащих цифр
        /// </summary>
        /// <param name="value">Число</param>
        /// <param name="significantDigits">Количество значащих цифр</param>
        /// <returns>Округленное значение в decimal</returns>
        public static decimal? Round(decimal? value, int significantDigits)
        {
            if (value == null)
                return null;

            return Round(value.Value, significantDigits);
        }
    }
}
