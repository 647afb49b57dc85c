using System;
using Dorlevex.Utils;
using Xunit;

namespace Tests
{
    public class AesHelperTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheDataBack()
        {
            var key = new byte[32];
            for (int i = 0; i < key.Length; i++) key[i] = (byte)i;
            var data = new byte[20];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(100 + i);

            var encrypted = AesHelper.Encrypt(key, data, 0, data.Length);
            Assert.Equal(32, encrypted.Length);
            var decrypted = AesHelper.Decrypt(key, encrypted, 0, encrypted.Length);
            Assert.Equal(data, new ArraySegment<byte>(decrypted, 0, 20));
        }
    }
}
