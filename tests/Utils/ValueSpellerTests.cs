using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class ValueSpellerTests
    {
        [Fact]
        public void RoublesAreSpelledWithCapitalFirstLetter()
        {
            Assert.Equal("Двадцать один рубль 01 копейка", Currency.Rouble.SpelledOut(21.01m, CapitalLetterStrategy.FirstLetter));
        }

        [Theory]
        [InlineData(1, "один рубль 00 копеек")]
        [InlineData(2, "два рубля 00 копеек")]
        [InlineData(5, "пять рублей 00 копеек")]
        [InlineData(11, "одиннадцать рублей 00 копеек")]
        [InlineData(12, "двенадцать рублей 00 копеек")]
        [InlineData(21, "двадцать один рубль 00 копеек")]
        [InlineData(22, "двадцать два рубля 00 копеек")]
        [InlineData(0.02, "ноль рублей 02 копейки")]
        [InlineData(0.11, "ноль рублей 11 копеек")]
        [InlineData(2001, "две тысячи один рубль 00 копеек")]
        [InlineData(12000, "двенадцать тысяч рублей 00 копеек")]
        [InlineData(1234567.89, "один миллион двести тридцать четыре тысячи пятьсот шестьдесят семь рублей 89 копеек")]
        [InlineData(3000000000, "три миллиарда рублей 00 копеек")]
        public void NounsAgreeWithTheNumber(decimal value, string expected)
        {
            Assert.Equal(expected, Currency.Rouble.SpelledOut(value));
        }

        [Fact]
        public void DollarsAndEurosAreSpelled()
        {
            Assert.Equal("два доллара США 05 центов", Currency.Dollar.SpelledOut(2.05m));
            Assert.Equal("сто одиннадцать евро 01 цент", Currency.Euro.SpelledOut(111.01m));
        }

        [Fact]
        public void DoubleSumIsSpelledWithKopecksRoundedFirst()
        {
            Assert.Equal("ОДИН РУБЛЬ 29 КОПЕЕК", Currency.Rouble.SpelledOut(1.29, CapitalLetterStrategy.AllLetter));
            Assert.Equal("два рубля 00 копеек", Currency.Rouble.SpelledOut(1.999));
        }

        [Theory]
        [InlineData(1.5, null)]
        [InlineData(-1, "Сумма должна быть неотрицательной.")]
        [InlineData(1.005, "Сумма должна содержать не более двух цифр после запятой.")]
        public void CheckValueRefusesNegativeAndThirdDecimal(decimal value, string expected)
        {
            Assert.Equal(expected, ValueSpeller.CheckValue(value));
        }
    }
}
