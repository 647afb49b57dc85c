using System;
using System.Globalization;
using System.Threading.Tasks;
using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class FormattingTests
    {
        private static readonly string Dot = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

        [Fact]
        public void DateIsWrittenInRussian()
        {
            var date = new DateTime(2024, 3, 5, 7, 8, 0);
            Assert.Equal("5 март 2024, 07:08", date.ToRuString("{0} {1} {2}, {3:00}:{4:00}", DateRuComponent.DayOfMonth,
                DateRuComponent.MonthLowerCaseText, DateRuComponent.Year, DateRuComponent.Hour, DateRuComponent.Minute));
            Assert.Null(date.ToRuString(null, DateRuComponent.Year));
        }

        [Theory]
        [InlineData(12345.678, "1#235×10⁴")]
        [InlineData(-0.00012345, "-1#235×10⁻⁴")]
        [InlineData(12.5, "12#5")]
        public void NormalFormUsesPowersOfTen(double value, string expected)
        {
            Assert.Equal(expected.Replace("#", Dot), new DigitsFormatter().ToNormalForm(value));
        }

        [Fact]
        public void DigitCountShortensLongNumbers()
        {
            Assert.Equal("1" + Dot + "23×10⁸", new DigitsFormatter().ToDigitCount(123456789, 8));
        }

        [Fact]
        public void ZeroAndInfinityAreWrittenAsTheyAre()
        {
            var formatter = new DigitsFormatter();
            var done = Task.Run(() => new[] { formatter.ToDigitCount(0, 1), formatter.ToNormalForm(double.NegativeInfinity), formatter.ToDigitCount(double.PositiveInfinity, 3) });
            Assert.True(done.Wait(10000));
            Assert.Equal(new[] { "0", "-" + double.PositiveInfinity, double.PositiveInfinity.ToString() }, done.Result);
        }

        [Fact]
        public void ZeroPrecisionOrDigitCountIsRefused()
        {
            var formatter = new DigitsFormatter();
            Assert.Throws<ArgumentOutOfRangeException>(() => formatter.Precision = 0);
            Assert.Throws<ArgumentOutOfRangeException>(() => formatter.ToDigitCount(1, 0));
        }

        [Theory]
        [InlineData(0.0012345, 2, 0.0012)]
        [InlineData(123.456, 2, 120)]
        [InlineData(-98765, 3, -98800)]
        [InlineData(5.678, 3, 5.68)]
        public void RoundKeepsSignificantDigits(decimal value, int digits, decimal expected)
        {
            Assert.Equal(expected, SignificantRound.Round(value, digits));
        }

        [Fact]
        public void RoundOfNullIsNull()
        {
            Assert.Null(SignificantRound.Round((decimal?)null, 2));
        }
    }
}
