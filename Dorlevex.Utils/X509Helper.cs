using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Dorlevex.Utils
{
    public static class X509Helper
    {
        private const string CommunicationPassword = "Dr0wss@P";

        public static X509Certificate2 MakeCertificate(X509Certificate2 chainParent, X509CertificateParameters parameters)
        {
            if (chainParent == null)
            {
                throw new ArgumentNullException("chainParent");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (string.IsNullOrEmpty(parameters.IssuedTo))
            {
                throw new Exception("Parameter 'IssuedTo' should be not empty string.");
            }

            string xmlRsaKey = chainParent.PrivateKey.ToXmlString(true);

            var p = new X509CertificateParser();
            X509Certificate caCert = p.ReadCertificate(chainParent.Export(X509ContentType.Cert));

            var rsa = RSA.Create();
            RSAParameters rsaSubjectKeyParam = rsa.ExportParameters(true);
            rsa.FromXmlString(xmlRsaKey);
            RSAParameters rsaCaKeyParam = rsa.ExportParameters(true);

            var caPrivateKey = new RsaPrivateCrtKeyParameters(
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.Modulus), // modulus
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.Exponent), // publicExponent
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.D), // privateExponent
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.P), // p
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.Q), // q
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.DP), // dp
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.DQ), // dq
                new Org.BouncyCastle.Math.BigInteger(1, rsaCaKeyParam.InverseQ));  // qInv


            var certificateGenerator = new X509V3CertificateGenerator();

            if (parameters.AdditianalParameters != null)
            {
                certificateGenerator.AddExtension("0.0", false, parameters.AdditianalParameters);
            }
            // Issuer (signer of the cert)
            certificateGenerator.SetIssuerDN(caCert.SubjectDN);

            // Subject
            var keys = new ArrayList { X509Name.CN };
            var values = new ArrayList { parameters.IssuedTo };
            var subjectDN = new X509Name(keys, values);
            certificateGenerator.SetSubjectDN(subjectDN);

            certificateGenerator.SetSignatureAlgorithm("Sha1WithRsa");

            certificateGenerator.SetSerialNumber(new Org.BouncyCastle.Math.BigInteger(1, Guid.NewGuid().ToByteArray()));

            var now = DateTime.Now;
            certificateGenerator.SetNotBefore(now.AddDays(-1));
            certificateGenerator.SetNotAfter(now.AddDays(parameters.DaysValidPeriod));

            // Subject Public Key
            var publicKey = new RsaKeyParameters(
                false, // public/private key
                new Org.BouncyCastle.Math.BigInteger(1, rsaSubjectKeyParam.Modulus),
                new Org.BouncyCastle.Math.BigInteger(1, rsaSubjectKeyParam.Exponent));

            certificateGenerator.SetPublicKey(publicKey);


            // Certificate Private Key
            var certificate = certificateGenerator.Generate(caPrivateKey);

            var store = new Pkcs12Store();

            var certEntry = new X509CertificateEntry(certificate);

            store.SetCertificateEntry(
                "newCert",
                certEntry);


            publicKey = BouncyCastleRsaFromNetRsa(rsaSubjectKeyParam);
            store.SetKeyEntry(
                "newCert",
                new AsymmetricKeyEntry(publicKey),
                new[] { certEntry });

            const string storePassword = "password";
            // password to be used to protect the private key and the certificate store
            using (var ms = new MemoryStream())
            {
                store.Save(ms, storePassword.ToCharArray(), new SecureRandom());
                ms.Position = 0;
                return new X509Certificate2(ms.ToArray(), storePassword, X509KeyStorageFlags.Exportable);
            }
        }

        public static X509CertificateParameters GetParameters(X509Certificate2 cert)
        {
            var bcCert = new X509CertificateParser().ReadCertificate(cert.Export(X509ContentType.Cert));
            return GetParameters(bcCert);
        }

        public static X509CertificateParameters GetParameters(X509Certificate cert)
        {
            var result = new X509CertificateParameters(String.Empty);
            var extensions = cert.GetNonCriticalExtensionOids();
            if (extensions != null && extensions.Contains("0.0"))
                result.AdditianalParameters = ((Asn1OctetString)X509ExtensionUtilities.FromExtensionValue(
                    cert.GetExtensionValue(new DerObjectIdentifier("0.0")))).GetOctets();

            result.IssuedTo =
                cert.SubjectDN.GetValueList(new DerObjectIdentifier(X509Name.CN.Id)).Cast<string>().FirstOrDefault();

            return result;
        }

        public static byte[] Sign(X509Certificate2 certificate, byte[] signedData)
        {
            var xmlRsaKey = certificate.PrivateKey.ToXmlString(true);
            var rsa = RSA.Create();
            rsa.FromXmlString(xmlRsaKey);
            var rsaParams = BouncyCastleRsaFromNetRsa(rsa.ExportParameters(true));
            return Sign(rsaParams, certificate.SignatureAlgorithm.Value, signedData);
        }

        public static byte[] Sign(RsaPrivateCrtKeyParameters rsaParams, string signatureAlgorithm, byte[] dataToSign)
        {
            var signer = SignerUtilities.GetSigner(signatureAlgorithm);
            signer.Init(true, rsaParams);

            signer.BlockUpdate(dataToSign, 0, dataToSign.Length);

            return signer.GenerateSignature();
        }

        private static RsaPrivateCrtKeyParameters BouncyCastleRsaFromNetRsa(RSAParameters keyParams)
        {
            return new RsaPrivateCrtKeyParameters(
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.Modulus), // modulus
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.Exponent), // publicExponent
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.D), // privateExponent
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.P), // p
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.Q), // q
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.DP), // dp
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.DQ), // dq
                new Org.BouncyCastle.Math.BigInteger(1, keyParams.InverseQ)); // qInv
        }

        public static X509Certificate ReadExchangeCertificate(Stream stream)
        {
            var store = new Pkcs12Store(stream, CommunicationPassword.ToCharArray());

            var alias = store.Aliases.Cast<string>().First();
            var certificateEntry = store.GetCertificate(alias);
            return certificateEntry.Certificate;
        }

        public static void WriteExchangeCertificate(Stream stream, X509Certificate certificate)
        {
            var store = new Pkcs12Store();
            var certEntry = new X509CertificateEntry(certificate);
            store.SetCertificateEntry("X509Certificate", certEntry);
            store.Save(stream, CommunicationPassword.ToCharArray(), new SecureRandom());
        }

        public static X509Certificate ReadDerCertificate(Stream stream)
        {
            var asn1 = new Asn1InputStream(stream);
            var asn1Obj = asn1.ReadObject();

            var certificateStructure = X509CertificateStructure.GetInstance(asn1Obj);

            return new X509Certificate(certificateStructure);
        }

        public static byte[] Encrypt(byte[] buffer, X509Certificate certificate)
        {
            if (buffer.Length == 0)
                return new byte[0];
            var publicKey = certificate.GetPublicKey();
            var engine = new RsaEngine();
            engine.Init(true, publicKey);
            return RsaProcess(buffer, engine);
        }

        public static byte[] Decrypt(byte[] buffer, RsaKeyParameters parameters)
        {
            if (buffer.Length == 0)
                return new byte[0];
            var engine = new RsaEngine();
            engine.Init(false, parameters);
            return RsaProcess(buffer, engine);
        }

        private static byte[] RsaProcess(byte[] buffer, RsaEngine engine)
        {
            var blockSize = engine.GetInputBlockSize();
            var outputSize = engine.GetOutputBlockSize();
            var blockCount = buffer.Length/blockSize + 1;
            var bufferResutl = new byte[blockCount*outputSize];
            var j = 0;
            for (var i = 0; i < buffer.Length; i += blockSize)
            {
                var size = Math.Min(i + blockSize, buffer.Length) - i;
                var result = engine.ProcessBlock(buffer, i, size);

                foreach (var b in result)
                {
                    bufferResutl[j++] = b;
                }
            }
            Array.Resize(ref bufferResutl, j);
            return bufferResutl;
        }

        public static KeyValuePair<RsaPrivateCrtKeyParameters, X509Certificate> ToBouncyCastleCertificate(
            X509Certificate2 certificate)
        {
            var certRawData = certificate.Export(X509ContentType.Pfx, CommunicationPassword);

            using (var ms = new MemoryStream(certRawData))
            {
                var pkstore = new Pkcs12Store(ms, CommunicationPassword.ToCharArray());
                var firstAlias = pkstore.Aliases.Cast<string>().First();
                var certEntry = pkstore.GetCertificate(firstAlias);

                var keyEntry = pkstore.GetKey(firstAlias);
                if (keyEntry == null)
                    keyEntry = pkstore.GetKey(pkstore.Aliases.Cast<string>().First(s => s != firstAlias));

                var privateKey = (RsaPrivateCrtKeyParameters)keyEntry.Key;
                return new KeyValuePair<RsaPrivateCrtKeyParameters, X509Certificate>(privateKey, certEntry.Certificate);
            }
        }

        public static Pkcs12Store StoreFromNetCertificate(X509Certificate2 certificate)
        {
            var certRawData = certificate.Export(X509ContentType.Pfx, CommunicationPassword);
            using (var ms = new MemoryStream(certRawData))
            {
                return new Pkcs12Store(ms, CommunicationPassword.ToCharArray());
            }
        }
        public static string GetThumbprint(this X509Certificate certificate)
        {
            var digest = new Sha1Digest();
            var buffer = certificate.GetEncoded();
            digest.BlockUpdate(buffer, 0, buffer.Length);

            var hash = new byte[20];
            digest.DoFinal(hash, 0);
            return BitConverter.ToString(hash).Replace("-", String.Empty);
        }
    }
}
