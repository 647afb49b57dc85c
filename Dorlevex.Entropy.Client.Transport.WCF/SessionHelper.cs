/*
 * Builds the open-session handshake and decodes the server's reply. CreateSessionRequestMessage
 * sends the client's certificate behind a version-3 header. DeserializeSession checks the reply's
 * header, finds an RSA-encrypted key block through four offsets in the additional header, and
 * decrypts it with the private key held since construction. The result is a session ID and a
 * 32-byte cipher key, so both steps must use the same instance.
 */
using System;
using System.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;
using Dorlevex.Utils;
using Dorlevex.Entropy.Shared.Transport.WCF;

namespace Dorlevex.Entropy.Client.Transport.WCF
{
    public class SessionHelper
    {
        private readonly X509Certificate _certificate;
        private readonly RsaKeyParameters _rsaParameters;

        public SessionHelper(ClientCertificateInfo certificate)
        {
            _certificate = certificate.Certificate;
            _rsaParameters = certificate.RsaPrivateKey;
        }

        /// <summary>
        /// Used by CoreServiceClient.OpenSession, which receives the certificate and key
        /// separately.
        /// </summary>
        internal SessionHelper(X509Certificate certificate, RsaKeyParameters rsaParameters)
        {
            _certificate = certificate;
            _rsaParameters = rsaParameters;
        }

        public byte[] CreateSessionRequestMessage()
        {
           
            var messageHeader = new MessageHeader(3) { MessageType = (ushort)MessageType.OpenSession };
            // Reserves room for the header plus 20 further bytes; the certificate data starts at
            // this offset.
            messageHeader.Offset = messageHeader.Size + 20;

            // Формируем ответ на запрос в соответствии с форматом протокола
            byte[] messageBytes;
            using (var ms = new MemoryStream())
            {
                ms.Position = messageHeader.Offset;
                X509Helper.WriteExchangeCertificate(ms, _certificate);

                // The position after writing is the total message length, so DataLength is that
                // length minus the reserved header area.
                int length = (int)ms.Position;
                messageHeader.DataLength = length - messageHeader.Offset;
                ms.Position = 0;

                // The header is written last because its DataLength is known only once the
                // certificate has been written.
                messageHeader.WriteTo(ms);
                messageBytes = ms.GetBuffer();
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // what was written, so it is cut to the written length.
                Array.Resize(ref messageBytes, length);
            }

            return messageBytes;
        }

        public EntropySession DeserializeSession(byte[] sessionBytes)
        {
            var messageHeader = MessageHeader.ReadFrom(sessionBytes);
            if (messageHeader.Version != 3)
            {
                throw new NotSupportedException($"Protocol version {messageHeader.Version} is not suported.");
            }
            if (messageHeader.MessageType != (ushort)MessageType.OpenSession)
            {
                throw new Exception($"Incorrect message identifier.");
            }

            if (messageHeader.AdditionalHeader == null || messageHeader.AdditionalHeader.Length < 16)
                throw new Exception("Message was corrupted.");

            var keyOffset = 0;
            var keyLength = 0;
            var rndOffset = 0;
            var rndLength = 0;
            for (int i = 0; i < 4; i++)
            {
                // Reads four Int32 values in platform byte order: random-block offset and length,
                // then key-block offset and length, all relative to the header's Offset.
                var value = BitConverter.ToInt32(messageHeader.AdditionalHeader, i * 4);
                switch (i)
                {
                    case 0:
                        rndOffset = value;
                        break;
                    case 1:
                        rndLength = value;
                        break;
                    case 2:
                        keyOffset = value;
                        break;
                    case 3:
                        keyLength = value;
                        break;
                }
            }

            // Sums are taken as long so that large offsets cannot wrap around. For example, Offset
            // 60, keyOffset 10 and keyLength 256 need at least 326 bytes.
            if (messageHeader.Offset < 0 || rndOffset < 0 || rndLength < 0 || keyOffset < 0 || keyLength < 0 ||
                (long)messageHeader.Offset + rndOffset + rndLength > sessionBytes.Length ||
                (long)messageHeader.Offset + keyOffset + keyLength > sessionBytes.Length)
                throw new Exception("Message was corrupted.");

            keyOffset += messageHeader.Offset;
            rndOffset += messageHeader.Offset;

            var rndUser = new byte[rndLength];
            for (int i = 0; i < rndLength; i++)
                rndUser[i] = sessionBytes[rndOffset + i];

            var key = new byte[keyLength];
            for (int i = 0; i < keyLength; i++)
                key[i] = sessionBytes[keyOffset + i];

            key = X509Helper.Decrypt(key, _rsaParameters);

            // The decrypted block must be exactly 49 bytes: 16 bytes of session ID, then 32 bytes
            // of cipher key, then a final 0xFF byte.
            if (key.Length != 32 + 16 + 1 || key[key.Length - 1] != 0xFF)
                throw new Exception("Key is corrupted.");

            int keyPosition = 0;
            var sessionId = new byte[16];
            for (int i = 0; i < sessionId.Length; i++)
                sessionId[i] = key[keyPosition++];

            var session = new EntropySession
            {
                CipherKey = new byte[32],
                LastActiveTime = DateTime.Now,
                SessionID = new Guid(sessionId)
            };

            for (int i = 0; i < session.CipherKey.Length; i++)
                session.CipherKey[i] = key[keyPosition++];

            return session;
        }
    }
}
