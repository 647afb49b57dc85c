using System;
using System.IO;
using Dorlevex.Entropy.Shared.Transport.WCF;
using Xunit;

namespace Tests
{
    public class MessageTests
    {
        [Theory]
        [InlineData(1, 6)]
        [InlineData(2, 8)]
        [InlineData(3, 32)]
        public void HeaderRoundTrips(ushort version, int size)
        {
            var additional = new byte[16];
            for (int i = 0; i < additional.Length; i++) additional[i] = (byte)(i + 1);
            var header = new MessageHeader(version) { Offset = 40, MessageType = (ushort)MessageType.Communicate2, DataLength = 300, AdditionalHeader = additional };
            var ms = new MemoryStream();
            header.WriteTo(ms);
            Assert.Equal(size, ms.Length);
            Assert.Equal(size, header.Size);

            var read = MessageHeader.ReadFrom(ms.ToArray());
            Assert.Equal(version, read.Version);
            Assert.Equal(40, read.Offset);
            Assert.Equal(version >= 2 ? (ushort)MessageType.Communicate2 : 0, read.MessageType);
            Assert.Equal(version >= 3 ? 300 : 0, read.DataLength);
            Assert.Equal(version >= 3 ? additional : null, read.AdditionalHeader);
        }

        [Theory]
        [InlineData("0600000001", "too short")]
        [InlineData("FFFFFFFF0100", "negative")]
        [InlineData("060000000000", "greather than zero")]
        [InlineData("10000000030001000000000010000000", "exceeds")]
        public void CorruptedHeaderIsRefused(string hex, string message)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            Assert.Contains(message, Assert.Throws<ArgumentException>(() => MessageHeader.ReadFrom(bytes)).Message);
        }

        private static byte[] Write(TransportMessage message, short version)
        {
            var ms = new MemoryStream();
            ms.WriteByte(0xBE);
            message.WriteToStream(ms, true, new TransportMessageVersion(version));
            return ms.ToArray();
        }

        private static TransportMessage Read(byte[] bytes, short version)
        {
            return TransportMessage.FromStream(new MemoryStream(bytes) { Position = 1 }, true, new TransportMessageVersion(version));
        }

        [Theory]
        [InlineData(3, 3, 100)]
        [InlineData(1, 1, 10029)]
        [InlineData(1, 3, 10029)]
        public void LargeBodyRoundTrips(short writeVersion, short readVersion, int maxSize)
        {
            var body = new byte[10000];
            body[5000] = 7;
            var bytes = Write(new TransportMessage { Version = "1.0", CommandID = "Cmd", Dbts = 42, Request = new MemoryStream(body) }, writeVersion);
            Assert.InRange(bytes.Length, 70, maxSize);

            var read = Read(bytes, readVersion);
            Assert.Equal("1.0", read.Version);
            Assert.Equal("Cmd", read.CommandID);
            Assert.Equal(42, read.Dbts);
            Assert.Equal(body, read.Request.ToArray());
        }

        [Fact]
        public void NullBodyRoundTrips()
        {
            Assert.Null(Read(Write(new TransportMessage { CommandID = "Cmd" }, 3), 3).Request);
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(1, 0)]
        public void CorruptedLengthIsRefused(int cutBytes, int bumpGroup1)
        {
            var bytes = Write(new TransportMessage { CommandID = "Cmd", Request = new MemoryStream(new byte[100]) }, 3);
            bytes[1] += (byte)(200 * bumpGroup1);
            Array.Resize(ref bytes, bytes.Length - cutBytes);
            Assert.Throws<InvalidDataException>(() => Read(bytes, 3));
        }
    }
}
