/*
 * Client-side proxy for the core service. OpenSession performs the handshake that yields an
 * EntropySession, and Communicate encrypts a request under that session, sends it through
 * Communicate2 and decrypts the reply.
 */
using System;
using System.ServiceModel;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;
using Dorlevex.Entropy.Shared.Transport.WCF;

namespace Dorlevex.Entropy.Client.Transport.WCF
{
    public class CoreServiceClient : ClientBase<ICoreService>
    {
        public TransportMessage Communicate(TransportMessage message, EntropySession session)
        {
            var serializer = new TransportMessageSerializer(session);
            var communicationMessage = serializer.SerializeMessage(message);
            communicationMessage = Channel.Communicate2(communicationMessage);

            // Set only after a reply arrives. WCFTransportClient compares this time with its idle
            // limit to decide when to open a new session.
            session.LastActiveTime = DateTime.Now;
            return serializer.DeserializeMessage(communicationMessage);
        }

        public EntropySession OpenSession(X509Certificate certificate, RsaKeyParameters rsaPrivateKey)
        {
            var sessionHelper = new SessionHelper(certificate, rsaPrivateKey);
            var sessionBytes = sessionHelper.CreateSessionRequestMessage();
            sessionBytes = Channel.OpenSession(sessionBytes);

            return sessionHelper.DeserializeSession(sessionBytes);
        }
    }
}
