using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Dorlevex.Utils;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Tests
{
    /// <summary>A self-signed CA made here, and one certificate issued by X509Helper.MakeCertificate from it.</summary>
    internal static class TestCertificates
    {
        public static readonly X509Certificate2 Ca = MakeCa();

        public static readonly X509Certificate2 Issued =
            X509Helper.MakeCertificate(Ca, new X509CertificateParameters("Ivan") { DaysValidPeriod = 30 });

        private static X509Certificate2 MakeCa()
        {
            var keyGen = new RsaKeyPairGenerator();
            keyGen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var keys = keyGen.GenerateKeyPair();
            var name = new X509Name("CN=Test CA");
            var gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            gen.SetIssuerDN(name);
            gen.SetSubjectDN(name);
            gen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(1));
            gen.SetPublicKey(keys.Public);
            var entry = new X509CertificateEntry(gen.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private)));
            var store = new Pkcs12Store();
            store.SetKeyEntry("ca", new AsymmetricKeyEntry(keys.Private), new[] { entry });
            using (var ms = new MemoryStream())
            {
                store.Save(ms, "p".ToCharArray(), new SecureRandom());
                return new X509Certificate2(ms.ToArray(), "p", X509KeyStorageFlags.Exportable);
            }
        }
    }
}
