using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class CodeValidatorTests
    {
        [Theory]
        [InlineData("7707083893", true, "Введённое значение является корректным ИНН")]
        [InlineData("500100732259", true, "Введённое значение является корректным ИНН")]
        [InlineData("7707083894", false, "Введённое значение не является допустимым ИНН")]
        [InlineData("500100732250", false, "Введённое значение не является допустимым ИНН")]
        [InlineData("77070838", false, "ИНН должен состоять из 10 или 12 цифр")]
        [InlineData("77070838AB", false, "ИНН должен состоять только из цифр")]
        public void Inn(string inn, bool valid, string message)
        {
            var result = CodeValidator.ValidateInn(inn);
            Assert.Equal(valid, result.IsValid);
            Assert.Equal(message, result.ValidationMessage);
        }

        [Theory]
        [InlineData("1027700132195", true, "Введённое значение является корректным ОГРН")]
        [InlineData("304500116000157", true, "Введённое значение является корректным ОГРН")]
        [InlineData("1027700132196", false, "Введённое значение не является допустимым ОГРН")]
        [InlineData("304500116000158", false, "Введённое значение не является допустимым ОГРНИП")]
        [InlineData("102770013219", false, "ОГРН должен состоять из 13 цифр")]
        [InlineData("10277001321955", false, "ОГРНИП должен состоять из 15 цифр")]
        [InlineData("10277001321X5", false, "ОГРН должен состоять только из цифр")]
        public void Ogrn(string ogrn, bool valid, string message)
        {
            var result = CodeValidator.ValidateOgrn(ogrn);
            Assert.Equal(valid, result.IsValid);
            Assert.Equal(message, result.ValidationMessage);
        }
    }
}
