using System.Linq;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

namespace Dorlevex.Entropy.Client.Transport.WCF
{
    /// <summary>
    /// Сертификат пользователя
    /// </summary>
    public class ClientCertificateInfo
    {
        /// <summary>
        /// Открытый ключ пользователя
        /// </summary>
        public X509Certificate Certificate { get; private set; }

        /// <summary>
        /// Закрытый ключ пользователя, который никогда не выдается на сервер
        /// </summary>
        public RsaPrivateCrtKeyParameters RsaPrivateKey { get; private set; }

        /// <summary>
        /// Открытый ключ сервера
        /// </summary>
        public X509Certificate ServerCertificate { get; set; }

        /// <summary>
        /// Takes the first RSA CRT private key found and the certificate stored under the same alias,
        /// falling back to the first certificate found. Throws naming whichever of the two is missing.
        /// </summary>
        public ClientCertificateInfo(Pkcs12Store pkcs12Store)
        {
            var aliases = pkcs12Store.Aliases.Cast<string>().ToList();

            foreach (var alias in aliases)
            {
                if (Certificate == null)
                {
                    var entry = pkcs12Store.GetCertificate(alias);
                    if (entry != null)
                       Certificate = entry.Certificate;
                }

                // Keys that are not RSA CRT parameters become null through the cast, so the search
                // continues to later aliases.
                if (RsaPrivateKey == null)
                {
                    var entry = pkcs12Store.GetKey(alias);
                    if (entry != null)
                    RsaPrivateKey = entry.Key as RsaPrivateCrtKeyParameters;

                    var keyCertificate = RsaPrivateKey != null ? pkcs12Store.GetCertificate(alias) : null;
                    if (keyCertificate != null)
                        Certificate = keyCertificate.Certificate;
                }

                // Stops early once both are found, so later aliases are never inspected.
                if (RsaPrivateKey != null && Certificate != null)
                    break;
            }

            if (RsaPrivateKey == null || Certificate == null)
                throw new System.Exception($"Unable to load {(RsaPrivateKey == null && Certificate == null ? "certificate and private key" : RsaPrivateKey == null ? "private key" : "certificate")}.");
        }
    }
}
