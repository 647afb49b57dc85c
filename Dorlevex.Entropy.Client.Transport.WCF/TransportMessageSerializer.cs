/*
 * Wraps and unwraps application messages for one session. SerializeMessage puts two marker bytes
 * before the message and writes it in version 3 format. It then AES-encrypts the result with the
 * session's cipher key and places a Communicate2 header carrying the session GUID in front.
 * DeserializeMessage reverses this, checking the version, the bounds, the session GUID and the
 * marker bytes before it rebuilds the TransportMessage.
 */
using System;
using System.IO;
using Dorlevex.Utils;
using Dorlevex.Entropy.Shared.Transport.WCF;

namespace Dorlevex.Entropy.Client.Transport.WCF
{
    public class TransportMessageSerializer
    {
        private readonly EntropySession _session;

        public EntropySession Session
        {
            get { return _session; }
        }

        public TransportMessageSerializer(EntropySession session)
        {
            _session = session;
        }

        public byte[] SerializeMessage(TransportMessage message)
        {
            byte[] messageBytes;

            using (var ms = new MemoryStream())
            {
                ms.WriteByte(0xBE);
                ms.WriteByte(0xAF);
                var version = new TransportMessageVersion(3);
                message.WriteToStream(ms, true, version);
                // Rewound so the encryptor reads the plain message from its start.
                ms.Position = 0;

                using (var messageStream = new MemoryStream())
                {
                    //Формируем ответ на запрос в соответствии с форматом протокола
                    var resultHeader = new MessageHeader(3) { MessageType = (ushort)MessageType.Communicate2, AdditionalHeader = _session.SessionID.ToByteArray() };
                    resultHeader.Offset = resultHeader.Size + 20;
                    messageStream.Position = resultHeader.Offset;
                    // The encrypted bytes go after the reserved header area, and the count that is
                    // returned becomes DataLength.
                    resultHeader.DataLength = AesHelper.Encrypt(_session.CipherKey, ms, messageStream);
                    
                    messageStream.Position = 0;
                    resultHeader.WriteTo(messageStream);

                    messageBytes = messageStream.GetBuffer();
                    // GetBuffer can be longer than the written data, so the result is cut to the
                    // header area plus the ciphertext.
                    Array.Resize(ref messageBytes, resultHeader.Offset + resultHeader.DataLength);
                }
            }

            return messageBytes;
        }

        public TransportMessage DeserializeMessage(byte[] communicationMessage)
        {
            var header = MessageHeader.ReadFrom(communicationMessage);
            if (header.Version != 3)
            {
                throw new NotSupportedException($"Message version {header.Version} is not supported.");
            }
            // A GUID is exactly 16 bytes, so an AdditionalHeader of any other length cannot hold a
            // session ID.
            if (header.AdditionalHeader == null || header.AdditionalHeader.Length != 16 ||
                header.Offset + header.DataLength > communicationMessage.Length)
            {
                throw new Exception("Message was corrupted.");
            }

            var sessionId = new Guid(header.AdditionalHeader);
            // A reply tagged with another session's ID is rejected before any decryption.
            if (sessionId != _session.SessionID)
            {
                throw new Exception($"Session ID is incorrect.");
            }

            var version = new TransportMessageVersion((short)header.Version);
            var buf = AesHelper.Decrypt(_session.CipherKey, communicationMessage, header.Offset, header.DataLength);

            using (var ds = new MemoryStream(buf))
            {
                // Both marker bytes written by SerializeMessage must come first in the decrypted
                // data. The stream is then left just after them for FromStream.
                if (ds.ReadByte() != 0xBE || ds.ReadByte() != 0xAF)
                    throw new Exception("Message was corrupted.");

                return TransportMessage.FromStream(ds, false, version);
            }
        }
    }
}
