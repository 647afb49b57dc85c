/*
 * Checks taxpayer numbers (ИНН, 10 or 12 digits) and registration numbers (ОГРН with 13 digits,
 * ОГРНИП with 15). Instead of throwing, it returns a CodeValidationResult holding a flag and a
 * user-facing message. Each check follows the same order: length first, then conversion to a digit
 * array by TryParseArray, then recomputing the trailing control digit or digits and comparing
 * them. ИНН control digits are weighted sums from ArrayMultiplication using the static weight
 * tables, reduced mod 11 and then mod 10. ОГРН control digits come from the leading digits read as
 * a number, reduced mod (length − 2) and then mod 10.
 */
using System;

namespace Dorlevex.Utils
{
    /// <summary>
    /// Валидатор цифрового кода
    /// </summary>
    public static class CodeValidator
    {
        /// <summary>
        /// Проверка инн
        /// </summary>
        /// <param name="innString">ИНН</param>
        /// <returns>ИНН валиден</returns>
        public static CodeValidationResult ValidateInn(string innString)
        {
            if (string.IsNullOrEmpty(innString) || (innString.Length != Inn12Length && innString.Length != Inn10Length))
            {
                return new CodeValidationResult(false, "ИНН должен состоять из 10 или 12 цифр");
            }

            int[] inn;

            if (!TryParseArray(innString, out inn))
            {
                return new CodeValidationResult(false, "ИНН должен состоять только из цифр");
            }

            if (inn.Length == Inn10Length)
            {
                // Only the first 9 digits are weighted, because the table has 9 entries. Example
                // 1234567894: 2·1+4·2+10·3+3·4+5·5+9·6+4·7+6·8+8·9 = 279. Then 279 mod 11 = 4 and
                // 4 mod 10 = 4, which equals the last digit, so the number passes.
                var n10 = ArrayMultiplication(Inn10ControlArray, inn);
                //если остаток отделения (n10 mod 11) больше 9, то контрольное число равно (n10 mod 11) mod 10
                n10 = n10 % Inn10ControlNumber % DecimalNumberNumericSystem;
                if (n10 != inn[9])
                {
                    return new CodeValidationResult(false, "Введённое значение не является допустимым ИНН");
                }
            }
            else
            {
                // The 11th digit is checked against the first 10 digits using the 10-entry table.
                // The 12th digit is checked against the first 11 digits, including the 11th, using
                // the 11-entry table.
                var controlDigit11 = ArrayMultiplication(Inn12ControlArray1, inn);
                var controlDigit12 = ArrayMultiplication(Inn12ControlArray2, inn);

                //если остаток отделения (n11 mod 11) больше 9, то контрольное число равно (n11 mod 11) mod 10
                controlDigit11 = controlDigit11 % Inn10ControlNumber % DecimalNumberNumericSystem;
                controlDigit12 = controlDigit12 % Inn10ControlNumber % DecimalNumberNumericSystem;

                if (controlDigit11 != inn[10] || controlDigit12 != inn[11])
                {
                    return new CodeValidationResult(false, "Введённое значение не является допустимым ИНН");
                }
            }
            return new CodeValidationResult(true, "Введённое значение является корректным ИНН");
        }

        /// <summary>
        /// Проверка огрн
        /// </summary>
        /// <param name="ogrnString">ОГРН</param>
        /// <returns>ОГРН валиден</returns>
        public static CodeValidationResult ValidateOgrn(string ogrnString)
        {
            // Null, empty and lengths below 13 get the ОГРН message. A length of 14, or more than
            // 15, passes this test and gets the ОГРНИП message from the next one.
            if (string.IsNullOrEmpty(ogrnString) || ogrnString.Length < OgrnLength)
            {
                return new CodeValidationResult(false, "ОГРН должен состоять из 13 цифр");
            }
            if (ogrnString.Length != OgrnipLength && ogrnString.Length != OgrnLength)
            {
                return new CodeValidationResult(false, "ОГРНИП должен состоять из 15 цифр");
            }

            int[] ogrn;
            if (!TryParseArray(ogrnString, out ogrn))
            {
                return new CodeValidationResult(false, "ОГРН должен состоять только из цифр");
            }

            // All digits except the last are read as one decimal number of at most 14 digits,
            // built from the right, with i as the place value.
            long n13 = 0; // type is long to protect of overflow
            long i = 1;

            for (var k = ogrn.Length - 2; k >= 0; k--)
            {
                n13 += i * ogrn[k];
                i *= DecimalNumberNumericSystem;
            }

            // The modulus is 11 for 13 digits and 13 for 15 digits. Example 1000000000000: the
            // first 12 digits give 10^11, 10^11 mod 11 = 10, and 10 mod 10 = 0, which matches the
            // last digit.
            n13 = n13 % (ogrn.Length - 2) % DecimalNumberNumericSystem;

            if (n13 != ogrn[ogrn.Length - 1])
            {
                return new CodeValidationResult(false, string.Format("Введённое значение не является допустимым ОГРН{0}", ogrn.Length == OgrnipLength ? "ИП" : string.Empty));
            }

            return new CodeValidationResult(true, "Введённое значение является корректным ОГРН");
        }

        #region priv. methods

        /// <summary>
        /// Only the characters '0' to '9' are accepted. Any other character, including whitespace
        /// and other Unicode digits, gives false with a null array.
        /// </summary>
        private static bool TryParseArray(string str,out int[] array)
        {
            if(string.IsNullOrEmpty(str))
            {
                array = null;
                return false;
            }
            var buf = new int[str.Length];
            var counter = 0;

            foreach (var ch in str)
            {
                var digit = ch - '0';

                if (digit < ByteCharNumberStart || digit > ByteCharNumberEnd)
                {
                    array = null;
                    return false;
                }
                buf[counter++] = digit;
            }

            array = buf;
            return true;
        }

        /// <summary>
        /// Takes the sum of products over the shorter length, so a weight table shorter than the
        /// digit array weighs only a prefix of the digits.
        /// </summary>
        private static int ArrayMultiplication(int[] arrA, int[] arrB)
        {
            if (arrA == null)
            {
                throw new ArgumentException("arrA");
            }
            if (arrB == null)
            {
                throw new ArgumentException("arrB");
            }

            var len = Math.Min(arrA.Length, arrB.Length);
            var result = 0;
            for (var i = 0; i < len; i++)
            {
                result += arrA[i]* arrB[i];
            }

            return result;
        }
        #endregion

        private static readonly int[] Inn10ControlArray = { 2, 4, 10, 3, 5, 9, 4, 6, 8 };
        private static readonly int[] Inn12ControlArray1 = { 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };
        private static readonly int[] Inn12ControlArray2 = { 3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };

        private const int DecimalNumberNumericSystem = 10;
        private const int Inn10ControlNumber = 11;
        private const int ByteCharNumberStart = 0;
        private const int ByteCharNumberEnd = 9;
        private const int OgrnipLength = 15;
        private const int OgrnLength = 13;
        private const int Inn12Length = 12;
        private const int Inn10Length = 10;
    }

    /// <summary>
    /// Результат проверки валидатора
    /// </summary>
    public struct CodeValidationResult
    {
        /// <summary>
        /// Конструктор результата
        /// </summary>
        /// <param name="isValid">Корректно ли проверен код</param>
        /// <param name="validationMessage">Статус проверки кода</param>
        public CodeValidationResult(bool isValid, string validationMessage)
        {
            _isValid = isValid;
            _validationMessage = validationMessage;
        }

        private bool _isValid;
        /// <summary>
        /// Корректно ли проверен код
        /// </summary>
        public bool IsValid { get { return _isValid; } set { _isValid = value; } }

        private string _validationMessage;

        /// <summary>
        /// Статус проверки кода
        /// </summary>
        public string ValidationMessage { get { return _validationMessage; } set { _validationMessage = value; } }
    }
}
