using System;
using System.IO;
using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class AesHelperTests
    {
        private static readonly byte[] Key = new byte[32];

        static AesHelperTests()
        {
            for (int i = 0; i < Key.Length; i++) Key[i] = (byte)i;
        }

        [Fact]
        public void EncryptThenDecryptGivesTheDataBack()
        {
            var data = new byte[20];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(100 + i);

            var encrypted = AesHelper.Encrypt(Key, data, 0, data.Length);
            Assert.Equal(32, encrypted.Length);
            var decrypted = AesHelper.Decrypt(Key, encrypted, 0, encrypted.Length);
            Assert.Equal(data, new ArraySegment<byte>(decrypted, 0, 20));
        }

        [Fact]
        public void StreamsEncryptThenDecryptGivesTheDataBack()
        {
            var data = new byte[40];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(7 * i);
            var encrypted = new MemoryStream();
            Assert.Equal(48, AesHelper.Encrypt(Key, new MemoryStream(data), encrypted));

            encrypted.Position = 0;
            var decrypted = new MemoryStream();
            AesHelper.Decrypt(Key, encrypted, decrypted);
            Assert.Equal(data, new ArraySegment<byte>(decrypted.ToArray(), 0, 40));
        }

        [Fact]
        public void KeyOfTenBytesIsRefused()
        {
            var ex = Assert.ThrowsAny<ArgumentException>(() => AesHelper.Encrypt(new byte[10], new byte[16], 0, 16));
            Assert.Contains("Key length not 128/192/256 bits", ex.Message);
        }
    }
}
