using System;
using System.Linq;
using System.Text;
using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class PasswordGeneratorTests
    {
        [Fact]
        public void SeededPasswordRepeatsForTheSameSeed()
        {
            var seed = Encoding.ASCII.GetBytes("seed");
            var entropy = Enumerable.Range(0, 64).Select(i => (byte)(i * 37)).ToArray();
            var first = new PasswordGenerator().GeneratePassword(12, seed, entropy);
            Assert.Equal(12, first.Length);
            Assert.Equal(first, new PasswordGenerator().GeneratePassword(12, seed, entropy));
        }

        [Fact]
        public void UnseededPasswordAvoidsIgnoredCharacters()
        {
            var ignored = "abcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();
            var password = new PasswordGenerator().GeneratePassword(40, ignored);
            Assert.Equal(40, password.Length);
            Assert.Empty(password.Intersect(ignored));
            Assert.Throws<ArgumentException>(() => new PasswordGenerator().GeneratePassword(8, null));
        }

        [Fact]
        public void ShuffleAndShuffleBack()
        {
            var generator = new PasswordGenerator();
            Assert.Equal("lJ12JaIoJwx", generator.ShufflePassword("Secret-123!", "key"));
            Assert.Equal("Secret-123!", generator.ShufflePasswordBack("lJ12JaIoJwx", "key"));
        }

        [Fact]
        public void PasswordEncryptedWithCertificateDecryptsBack()
        {
            var encrypted = PasswordGenerator.EncryptPassword("Пароль-1", TestCertificates.Issued);
            Assert.Equal("Пароль-1", PasswordGenerator.DecryptPassword(encrypted, TestCertificates.Issued));
        }
    }
}
