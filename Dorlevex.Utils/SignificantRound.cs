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

            int order = (int) Math.Ceiling(Math.Log10((double) Math.Abs(value)));
            decimal scale = (decimal) Math.Pow(10, Math.Max(0, order - significantDigits));
            return decimal.Round(value / scale, Math.Max(0, significantDigits - order)) * scale;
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
