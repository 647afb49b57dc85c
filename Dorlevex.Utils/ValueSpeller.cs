using System;
using System.Linq;
using System.Text;

using Dorlevex.Shared.SharpSpell;

namespace Dorlevex.Utils
{
    public class ValueSpeller
    {
        ///<summary> Записать на словах (сумму). </summary>
        ///<param name="value">Числовое значение суммы.</param>
        ///<param name="currency">Валюта.</param>
        ///<param name="result">Динамическая (!) строка для добавления к ней суммы прописью.</param>
        ///<returns> Сумма в денежном выражении. </returns>
        public static StringBuilder SpelledOut(decimal value, Currency currency, StringBuilder result)
        {
            decimal целая = Math.Floor(value);
            uint дробная = (uint) ((value - целая)*100);

            NumberSpelled.SpelledOut(целая, currency.BasicCurrencyPart, result);
            return ДобавитьКопейки(дробная, currency, result);
        }

        ///<summary> Записать на словах (сумму). </summary>
        ///<param name="value">Числовое значение суммы.</param>
        ///<param name="currency">Валюта.</param>
        ///<param name="result">Динамическая (!) строка для добавления к ней суммы прописью.</param>
        ///<returns> Сумма в денежном выражении. </returns>
        public static StringBuilder SpelledOut(double value, Currency currency, StringBuilder result)
        {
            double целая = Math.Floor(Math.Round(value*100)/100);

            uint дробная = ((uint) Math.Round(value*100) - (uint) (целая*100));

            NumberSpelled.SpelledOut(целая, currency.BasicCurrencyPart, result);
            return ДобавитьКопейки(дробная, currency, result);
        }

        private static StringBuilder ДобавитьКопейки(uint дробная, Currency currency, StringBuilder result)
        {
            result.Append(' ');
            result.Append(дробная.ToString("00"));
            result.Append(' ');
            result.Append(NumberSpelled.Conform(currency.FractionalCurrencyPart, дробная));

            return result;
        }

        ///<summary> Проверяет значение (сумму) </summary>
        ///<param name="value">Числовое значение суммы.</param>
        ///<returns> Текст ошибки. Если null, то ошибки нет. </returns>
        public static string CheckValue(decimal value)
        {
            if ((value) < 0)
                return "Сумма должна быть неотрицательной.";

            decimal целая = Math.Floor(value);
            decimal дробная = (value - целая)*100;

            if (Math.Floor(дробная) == дробная)
                return null;
            else
                return "Сумма должна содержать не более двух цифр после запятой.";
        }

        public static String SpelledOut(decimal n, Currency currency)
        {
            return NumberSpelled.ApplyCaps(
                SpelledOut(n, currency, new StringBuilder()),
                CapitalLetterStrategy.None);
        }

        public static String SpelledOut(decimal n, Currency currency, CapitalLetterStrategy capitalLetterStrategy)
        {
            return NumberSpelled.ApplyCaps(
                SpelledOut(n, currency, new StringBuilder()),
                capitalLetterStrategy);
        }

        public static String SpelledOut(double n, Currency currency)
        {
            return NumberSpelled.ApplyCaps(
                SpelledOut(n, currency, new StringBuilder()),
                CapitalLetterStrategy.None);
        }

        public static String SpelledOut(double n, Currency currency, CapitalLetterStrategy capitalLetterStrategy)
        {
            return NumberSpelled.ApplyCaps(
                SpelledOut(n, currency, new StringBuilder()),
                capitalLetterStrategy);
        }
    }
}
