using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Dorlevex.Utils;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests
{
    public class X509HelperTests
    {
        private static Org.BouncyCastle.X509.X509Certificate Bc(X509Certificate2 cert)
        {
            return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData);
        }

        [Fact]
        public void MadeCertificateIsSignedByParentAndValidForGivenDays()
        {
            var cert = TestCertificates.Issued;
            Assert.Equal("CN=Ivan", cert.Subject);
            Assert.Equal("CN=Test CA", cert.Issuer);
            Assert.True(cert.HasPrivateKey);
            Bc(cert).Verify(Bc(TestCertificates.Ca).GetPublicKey());
            Assert.InRange(cert.NotAfter, DateTime.Now.AddDays(29), DateTime.Now.AddDays(31));
        }

        [Fact]
        public void GetParametersReadsBackWhatMakeCertificateWasGiven()
        {
            var plain = X509Helper.GetParameters(TestCertificates.Issued);
            Assert.Equal("Ivan", plain.IssuedTo);
            Assert.Null(plain.AdditianalParameters);

            var extra = new byte[] { 0x30, 0x03, 0x02, 0x01, 0x07 };
            var cert = X509Helper.MakeCertificate(TestCertificates.Ca, new X509CertificateParameters("Petr") { AdditianalParameters = extra });
            Assert.Equal(extra, X509Helper.GetParameters(cert).AdditianalParameters);
        }

        [Fact]
        public void MakeCertificateRefusesNullArguments()
        {
            Assert.Throws<ArgumentNullException>(() => X509Helper.MakeCertificate(null, new X509CertificateParameters("x")));
            Assert.Throws<ArgumentNullException>(() => X509Helper.MakeCertificate(TestCertificates.Ca, null));
        }

        [Fact]
        public void ExchangeCertificateRoundTripsWithSameThumbprint()
        {
            var ms = new MemoryStream();
            X509Helper.WriteExchangeCertificate(ms, Bc(TestCertificates.Issued));
            var read = X509Helper.ReadExchangeCertificate(new MemoryStream(ms.ToArray()));
            Assert.Equal(TestCertificates.Issued.Thumbprint, read.GetThumbprint());
        }

        [Fact]
        public void RsaEncryptThenDecryptWithPrivateKey()
        {
            var pair = X509Helper.ToBouncyCastleCertificate(TestCertificates.Issued);
            var data = Enumerable.Range(1, 49).Select(i => (byte)i).ToArray();
            var encrypted = X509Helper.Encrypt(data, pair.Value);
            Assert.Equal(128, encrypted.Length);
            Assert.Equal(data, X509Helper.Decrypt(encrypted, pair.Key));
        }

        [Fact]
        public void SignatureVerifiesWithCertificateKey()
        {
            var data = new byte[] { 1, 2, 3, 4 };
            var signature = X509Helper.Sign(TestCertificates.Issued, data);
            var verifier = SignerUtilities.GetSigner(TestCertificates.Issued.SignatureAlgorithm.Value);
            verifier.Init(false, Bc(TestCertificates.Issued).GetPublicKey());
            verifier.BlockUpdate(data, 0, data.Length);
            Assert.True(verifier.VerifySignature(signature));
        }
    }
}
