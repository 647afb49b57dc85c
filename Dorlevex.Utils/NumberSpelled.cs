using System;
using System.Collections.Generic;
using System.Text;

using Dorlevex.Utils;

namespace Dorlevex.Shared.SharpSpell
{
    /// <summary>
    /// Запись целых чисел прописью (по-русски) с согласованием единицы измерения.
    /// </summary>
    public static class NumberSpelled
    {
        private class VariableGender : IVariableGender
        {
            public VariableGender(string male, string female, string neuter, string plural)
            {
                Male = male;
                Female = female;
                Neuter = neuter;
                Plural = plural;
            }

            public string Male { get; private set; }

            public string Female { get; private set; }

            public string Neuter { get; private set; }

            public string Plural { get; private set; }
        }

        private static readonly IVariableGender One = new VariableGender("один", "одна", "одно", "одни");
        private static readonly IVariableGender Two = new VariableGender("два", "две", "два", "двое");

        private static readonly string[] Units = { "", "", "", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };

        private static readonly string[] Teens =
            {
                "десять", "одиннадцать", "двенадцать", "тринадцать", "четырнадцать",
                "пятнадцать", "шестнадцать", "семнадцать", "восемнадцать", "девятнадцать"
            };

        private static readonly string[] Tens =
            { "", "", "двадцать", "тридцать", "сорок", "пятьдесят", "шестьдесят", "семьдесят", "восемьдесят", "девяносто" };

        private static readonly string[] Hundreds =
            { "", "сто", "двести", "триста", "четыреста", "пятьсот", "шестьсот", "семьсот", "восемьсот", "девятьсот" };

        private static readonly IUnitOfMeasure[] Scales =
            {
                new UnitOfMeasure(GenderNumber.Female, "тысяча", "тысячи", "тысяч"),
                new UnitOfMeasure(GenderNumber.Male, "миллион", "миллиона", "миллионов"),
                new UnitOfMeasure(GenderNumber.Male, "миллиард", "миллиарда", "миллиардов"),
                new UnitOfMeasure(GenderNumber.Male, "триллион", "триллиона", "триллионов"),
                new UnitOfMeasure(GenderNumber.Male, "квадриллион", "квадриллиона", "квадриллионов"),
                new UnitOfMeasure(GenderNumber.Male, "квинтиллион", "квинтиллиона", "квинтиллионов"),
                new UnitOfMeasure(GenderNumber.Male, "секстиллион", "секстиллиона", "секстиллионов"),
                new UnitOfMeasure(GenderNumber.Male, "септиллион", "септиллиона", "септиллионов"),
                new UnitOfMeasure(GenderNumber.Male, "октиллион", "октиллиона", "октиллионов")
            };

        ///<summary> Записать прописью целую часть числа и единицу измерения в нужной форме. </summary>
        ///<param name="value">Число.</param>
        ///<param name="unit">Единица измерения (её род определяет форму "один/одна", "два/две").</param>
        ///<param name="result">Строка, к которой добавляется запись.</param>
        public static StringBuilder SpelledOut(decimal value, IUnitOfMeasure unit, StringBuilder result)
        {
            decimal n = Math.Floor(value);
            var triads = new List<uint>();
            while (n > 0)
            {
                triads.Add((uint)(n % 1000));
                n = Math.Floor(n / 1000);
            }

            if (triads.Count == 0)
            {
                result.Append("ноль ");
                triads.Add(0);
            }

            for (int i = triads.Count - 1; i > 0; i--)
            {
                if (triads[i] == 0)
                    continue;
                AppendTriad(triads[i], Scales[i - 1].GenderNumber, result);
                result.Append(Conform(Scales[i - 1], triads[i])).Append(' ');
            }

            AppendTriad(triads[0], unit.GenderNumber, result);

            string noun = Conform(unit, triads[0]);
            if (noun != null)
                result.Append(noun);
            else if (result.Length > 0 && result[result.Length - 1] == ' ')
                result.Length--;

            return result;
        }

        ///<summary> Записать прописью целую часть числа и единицу измерения в нужной форме. </summary>
        public static StringBuilder SpelledOut(double value, IUnitOfMeasure unit, StringBuilder result)
        {
            return SpelledOut((decimal)value, unit, result);
        }

        ///<summary> Форма единицы измерения, согласованная с числом. </summary>
        ///<param name="unit">Единица измерения.</param>
        ///<param name="n">Число.</param>
        public static string Conform(IUnitOfMeasure unit, uint n)
        {
            uint lastTwo = n % 100;
            uint last = n % 10;

            if (last == 1 && lastTwo != 11)
                return unit.NominativeCaseSingular;
            if (last >= 2 && last <= 4 && (lastTwo < 12 || lastTwo > 14))
                return unit.GenitiveCaseSingular;
            return unit.GenitiveCasePlural;
        }

        ///<summary> Применить к тексту стратегию выбора заглавных букв. </summary>
        public static string ApplyCaps(StringBuilder text, CapitalLetterStrategy capitalLetterStrategy)
        {
            capitalLetterStrategy.Apply(text);
            return text.ToString();
        }

        private static void AppendTriad(uint triad, GenderNumber gender, StringBuilder result)
        {
            uint hundreds = triad / 100;
            uint rest = triad % 100;

            if (hundreds > 0)
                result.Append(Hundreds[hundreds]).Append(' ');

            if (rest >= 10 && rest < 20)
            {
                result.Append(Teens[rest - 10]).Append(' ');
                return;
            }

            if (rest >= 20)
                result.Append(Tens[rest / 10]).Append(' ');

            uint unit = rest % 10;
            if (unit == 1)
                result.Append(gender.GetNotation(One)).Append(' ');
            else if (unit == 2)
                result.Append(gender.GetNotation(Two)).Append(' ');
            else if (unit > 2)
                result.Append(Units[unit]).Append(' ');
        }
    }
}
