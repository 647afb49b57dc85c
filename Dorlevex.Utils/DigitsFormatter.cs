/*
 * Turns doubles into strings, switching to mantissa-times-power-of-ten notation with superscript
 * exponent digits when a value is out of range or too long. ToNormalForm uses UpperLimit and
 * LowerLimit to choose plain or exponent form, and Precision for the mantissa's decimals.
 * ToDigitCount sizes the mantissa so the whole string fits a requested character count. Setting
 * Precision also resets both limits to 10^Precision and its reciprocal, which overwrites limits
 * set earlier.
 */
using System;
using System.Text;

namespace Dorlevex.Utils
{
    /// <summary>
    /// Класс формата чисел представленных в удобочитаемом виде.
    /// </summary>
    public class DigitsFormatter
    {
        /// <summary>
        /// Indexed by a digit value from 0 to 9 to get that digit's superscript form.
        /// </summary>
        private const string SDigits = "⁰¹²³⁴⁵⁶⁷⁸⁹";
        private const char SMinus = '⁻';
        private const char SPlus = '⁺';

        private char _multiplicationChar =(char)0xD7;
        private uint _precision =3;
        private double _upperLimit = 1e+3;
        private double _lowerLimit = 1e-3;

        /// <summary>
        /// Символ, обозначающий перемножение. 
        /// </summary>
        public char MultiplicationChar
        {
            get { return _multiplicationChar; }
            set { _multiplicationChar = value; }
        }

        /// <summary>
        /// Точность отображения числа в удобочитаемом виде.
        /// </summary>
        public uint Precision
        {
            get { return _precision; }
            set
            {
                if(value==0)
                    throw new ArgumentOutOfRangeException();

                // For example, Precision 2 sets UpperLimit to 100 and LowerLimit to 0.01.
                _precision = value;
                _upperLimit = Math.Pow(10, _precision);
                _lowerLimit = 1.0/_upperLimit;
            }
        }

        /// <summary>
        /// Верхний предел непрерывного отображения чисел. 
        /// </summary>
        public double UpperLimit
        {
            get { return _upperLimit; }
            // The setters store magnitudes only, because ToNormalForm compares the limits against
            // Math.Abs(d).
            set { _upperLimit = Math.Abs(value); }
        }

        /// <summary>
        /// Нижний предел непрерывного отображения чисел.
        /// </summary>
        public double LowerLimit
        {
            get { return _lowerLimit; }
            set { _lowerLimit = Math.Abs(value); }
        }

        /// <summary>
        /// Представляет число в обычном виде.
        /// </summary>
        /// <param name="d">Число</param>
        /// <returns>Строковое представление.</returns>
        public string ToNormalForm(double d)
        {
            // Zero returns here, before the limit checks, because in the lower-limit branch the
            // multiply loop never reaches 1 for zero.
            if (d == 0)
                return d.ToString();

            var result = new StringBuilder();
            if (d < 0)
                result.Append('-');

            d = Math.Abs(d);
            if (double.IsInfinity(d))
            {
                result.Append(d.ToString());
            }
            else if (d > _upperLimit)
            {
                // Divides down to a mantissa in [1, 10) while counting the exponent. With
                // Precision 3, 12340 becomes 1.234 with n = 4 and is written as 1.234, then
                // MultiplicationChar, then 10⁴.
                uint n = 0;
                while (d >= 10)
                {
                    d /= 10;
                    n++;
                }

                result.Append(d.ToString("f" + _precision));
                result.Append(_multiplicationChar);
                result.Append("10");
                var nStr = n.ToString();
                foreach (var digitChar in nStr)
                {
                    result.Append(SDigits[digitChar -'0']);
                }
            }
            else if (d < _lowerLimit)
            {
                // Example with LowerLimit 0.001: 0.00042 takes four multiplications to reach 4.2.
                // It is written as 4.200, MultiplicationChar, 10, a superscript minus and a
                // superscript 4.
                uint n = 0;
                while (d < 1)
                {
                    d *= 10;
                    n++;
                }
                result.Append(d.ToString("f" + _precision));
                result.Append(_multiplicationChar);
                result.Append("10");
                result.Append(SMinus);
                var nStr = n.ToString();
                foreach (var digitChar in nStr)
                {
                    result.Append(SDigits[digitChar - '0']);
                }
            }
            else
            {
                // Handles values within the limits, and also NaN, which fails every comparison
                // above.
                result.Append(d.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Представляет число в формате с заданным числом цифр. 
        /// </summary>
        /// <param name="d">Число</param>
        /// <param name="digitCount">Количество цифр в отображаемом числе.</param>
        /// <returns>Строковое представление.</returns>
        public string ToDigitCount(double d, int digitCount)
        {
            if(digitCount<=0)
                throw new ArgumentOutOfRangeException("digitCount");

            // The default string form decides whether shortening is needed. Zero, infinities and
            // strings shorter than digitCount are returned unchanged.
            var str = d.ToString();

            if (str.Length < digitCount || d == 0 || double.IsInfinity(d))
            {
                return str;
            }

            var result = new StringBuilder();


            if (d < 0)
            {
                result.Append('-');
                digitCount--;
            }

            d = Math.Abs(d);
            var n = 0;
            if (d > 1)
            {
                while (d >= 10)
                {
                    d /= 10;
                    n++;
                }
            }
            else
            {
                while (d < 1)
                {
                    n--;
                    d *= 10;
                }
            }

            // The budget loses 3 characters for the multiplication sign and "10", one more per
            // exponent digit, and one for a superscript minus. Example 123456789 with digitCount
            // 8: 8 − 3 − 1 = 4, leaving 2 decimals once the leading digit and the point are
            // counted. The result is 1.23, MultiplicationChar, 10⁸, which is 8 characters.
            digitCount -= 3;
            var nStr = Math.Abs(n).ToString();
            digitCount -= nStr.Length;

            var nIsNegative = n < 0;
            if (nIsNegative)
                digitCount--;

            if (digitCount > 2)
            {
                result.Append(d.ToString("f" + (digitCount - 2)));
            }
            else
            {
                // With 2 or fewer characters left, only the leading mantissa digit is kept,
                // without rounding.
                result.Append(d.ToString()[0]);
            }

            result.Append(_multiplicationChar);
            result.Append("10");
            if (nIsNegative)
                result.Append(SMinus);
            foreach (var digitChar in nStr)
            {
                result.Append(SDigits[digitChar - '0']);
            }

            return result.ToString();
        }
    }
}
