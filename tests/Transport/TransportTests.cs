extern alias EntropyServerStub;
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using Dorlevex.Entropy.Client.Transport.WCF;
using Dorlevex.Entropy.EPass.WebInstaller.Model;
using Dorlevex.Entropy.Shared.Transport.WCF;
using Dorlevex.Utils;
using Org.BouncyCastle.Pkcs;
using Xunit;
using DefaultSerializer = EntropyServerStub::Dorlevex.Entropy.EPass.WebInstaller.Model.DefaultSerializer;
using EntropyServer = EntropyServerStub::Dorlevex.Entropy.Stubs.EntropyServer;

namespace Tests.Transport
{
    /// <summary>
    /// Starts the replacement Entropy server on free ports, points the test assembly's client endpoint
    /// (App.config) at it in memory and writes a client certificate made by X509Helper to a PKCS#12 file.
    /// </summary>
    public class EntropyServerFixture : IDisposable
    {
        public const string PfxPassword = "secret";
        private readonly string _temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Folder;
        public readonly string PfxPath;
        public readonly EntropyServer Server;

        public EntropyServerFixture()
        {
            Folder = Directory.CreateDirectory(Path.Combine(_temp, "served")).FullName;
            File.WriteAllText(Path.Combine(Folder, "readme.txt"), "readme");
            Server = new EntropyServer(Folder, FreePort(), FreePort());
            Server.Start();

            // Mono's RefreshSection reloads nothing, but its loaded sections can be changed in place.
            ((ClientSection)ConfigurationManager.GetSection("system.serviceModel/client")).Endpoints[0].Address = new Uri(Server.Address);

            PfxPath = Path.Combine(_temp, "client.pfx");
            File.WriteAllBytes(PfxPath, TestCertificates.Issued.Export(X509ContentType.Pfx, PfxPassword));
        }

        public ClientCertificateInfo LoadCertificate()
        {
            using (var stream = File.OpenRead(PfxPath))
                return new ClientCertificateInfo(new Pkcs12Store(stream, PfxPassword.ToCharArray()));
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(_temp, true);
        }
    }

    public class TransportTests : IClassFixture<EntropyServerFixture>
    {
        private const string GetFileList = "Dorlevex.Entropy.Shared.Core.Commands.GetFileListCommand";
        private readonly EntropyServerFixture _fixture;

        public TransportTests(EntropyServerFixture fixture)
        {
            _fixture = fixture;
        }

        private string[] FileList(TransportMessage reply)
        {
            return (string[])new DefaultSerializer(typeof(string[])).Deserialize(reply.Response);
        }

        [Fact]
        public void OpensSessionWithPkcs12CertificateAndExchangesEncryptedMessage()
        {
            var certificate = _fixture.LoadCertificate();
            using (var client = new CoreServiceClient())
            {
                var session = client.OpenSession(certificate.Certificate, certificate.RsaPrivateKey);
                var reply = client.Communicate(new TransportMessage { CommandID = GetFileList }, session);

                Assert.Equal(GetFileList, reply.CommandID);
                Assert.Equal(new[] { _fixture.Server.HttpAddress, "readme.txt:" + UpdateHelper.LoadFile(Path.Combine(_fixture.Folder, "readme.txt"), "").Hash }, FileList(reply));
            }
        }

        [Fact]
        public void ReplyForAnotherSessionIsRefused()
        {
            var certificate = _fixture.LoadCertificate();
            var helper = new SessionHelper(certificate);
            var service = new ChannelFactory<ICoreService>(new BasicHttpBinding(), _fixture.Server.Address).CreateChannel();
            var session = helper.DeserializeSession(service.OpenSession(helper.CreateSessionRequestMessage()));
            var other = helper.DeserializeSession(service.OpenSession(helper.CreateSessionRequestMessage()));

            var reply = service.Communicate2(new TransportMessageSerializer(session).SerializeMessage(new TransportMessage { CommandID = GetFileList }));

            Assert.Equal(GetFileList, new TransportMessageSerializer(session).DeserializeMessage(reply).CommandID);
            Assert.Equal("Session ID is incorrect.", Assert.Throws<Exception>(() => new TransportMessageSerializer(other).DeserializeMessage(reply)).Message);
        }

        [Fact]
        public void TransportClientOpensSessionOnFirstUseAndReopensItOnceWhenServerClosedIt()
        {
            var transport = new WCFTransportClient();
            transport.SetCertificate(_fixture.LoadCertificate());
            transport.Open();
            Assert.Equal(CommunicationState.Opened, transport.State);

            Assert.Equal(2, FileList(transport.Communicate(new TransportMessage { CommandID = GetFileList })).Length);
            _fixture.Server.CloseSessions();
            Assert.Equal(2, FileList(transport.Communicate(new TransportMessage { CommandID = GetFileList })).Length);
            Assert.Equal("Server operation error: Неизвестная команда X.", Assert.Throws<Exception>(() => transport.Communicate(new TransportMessage { CommandID = "X" })).Message);

            transport.Close();
            Assert.Equal(CommunicationState.Closed, transport.State);
        }

        [Fact]
        public void InstallerPipelineVariantGetsFileListThroughTransportClient()
        {
            var certificate = new ClientCertificateInfo(CertificateHelper.TryLoadCertificate(_fixture.PfxPath, EntropyServerFixture.PfxPassword));

            var files = new WCFHelper(certificate, new ClientProxyParameters()).Communicate<object, string[]>(GetFileList, null);

            Assert.Equal(new[] { _fixture.Server.HttpAddress, "readme.txt:" + UpdateHelper.LoadFile(Path.Combine(_fixture.Folder, "readme.txt"), "").Hash }, files);
        }

        [Fact]
        public void StoreWithoutPrivateKeyIsRefused()
        {
            using (var ms = new MemoryStream())
            {
                X509Helper.WriteExchangeCertificate(ms, _fixture.LoadCertificate().Certificate);
                ms.Position = 0;
                var store = new Pkcs12Store(ms, "Dr0wss@P".ToCharArray());

                Assert.Equal("Unable to load private key.", Assert.Throws<Exception>(() => new ClientCertificateInfo(store)).Message);
            }
        }

        [Fact]
        public void CertificateIsTheOneStoredWithThePrivateKey()
        {
            var client = _fixture.LoadCertificate();
            var ca = new X509CertificateEntry(Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(TestCertificates.Ca));
            foreach (var aliases in new[] { new[] { "a", "b" }, new[] { "b", "a" } })
            {
                var store = new Pkcs12Store();
                store.SetCertificateEntry(aliases[0], ca);
                store.SetKeyEntry(aliases[1], new AsymmetricKeyEntry(client.RsaPrivateKey), new[] { new X509CertificateEntry(client.Certificate), ca });
                Assert.Equal(client.Certificate, new ClientCertificateInfo(store).Certificate);
            }
        }
    }

    [CollectionDefinition("Process-wide proxy", DisableParallelization = true)]
    public class ProcessWideProxyCollection
    {
    }

    [Collection("Process-wide proxy")]
    public class ProxyTests
    {
        [Fact]
        public void SpecifiedProxyWithDomainUserBecomesDefaultWebProxy()
        {
            var saved = WebRequest.DefaultWebProxy;
            try
            {
                var parameters = new ClientProxyParameters { UseProxy = true, UseSpecifiedProxy = true, ProxyAddress = "proxy.local", ProxyPort = 3128, UserName = "corp\\ivan", Password = "pw" };
                Assert.Equal("corp", parameters.Domain);
                Assert.Equal("ivan", parameters.UserName);

                WCFTransportClient.SetDefaultProxyCredentials(parameters);

                var target = new Uri("http://127.0.0.1/");
                Assert.Equal(new Uri("http://proxy.local:3128/"), WebRequest.DefaultWebProxy.GetProxy(target));
                Assert.False(WebRequest.DefaultWebProxy.IsBypassed(target));
                var credential = WebRequest.DefaultWebProxy.Credentials.GetCredential(target, "Basic");
                Assert.Equal(new[] { "corp", "ivan", "pw" }, new[] { credential.Domain, credential.UserName, credential.Password });
            }
            finally
            {
                WebRequest.DefaultWebProxy = saved;
            }
        }
    }
}
