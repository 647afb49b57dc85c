using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Dorlevex.Entropy.Client.Transport.WCF;
using Dorlevex.Entropy.EPass.WebInstaller.Model;
using Dorlevex.Utils;
using Xunit;

namespace Tests.Installer
{
    [Collection(SolmeTixCollection.Name)]
    public class InstallerTests : IClassFixture<InstallerFixture>
    {
        private readonly InstallerFixture _fixture;

        public InstallerTests(InstallerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void NewFolderIsProbedAndRemovedAgainThenCertificatePageFollows()
        {
            var wizard = new Wizard(_fixture.NewPath(), _fixture.PfxPath);
            wizard.Next(2);

            Assert.Equal(new[] { "folder", "certificate" }, wizard.Pages);
            Assert.Empty(wizard.Messages);
            Assert.False(Directory.Exists(wizard.Folder));
        }

        [Theory]
        [InlineData(false, "Внимание.")]
        [InlineData(true, "Нет прав")]
        public void FolderPageStaysWhenExistingFolderIsDeclinedOrFolderCannotBeCreated(bool underFile, string caption)
        {
            var folder = Directory.CreateDirectory(_fixture.NewPath()).FullName;
            if (underFile)
            {
                File.WriteAllText(Path.Combine(folder, "file"), "");
                folder = Path.Combine(folder, "file", "sub");
            }
            var wizard = new Wizard(folder, _fixture.PfxPath) { Answer = false };
            wizard.Next(2);

            Assert.Equal(new[] { "folder" }, wizard.Pages);
            Assert.Equal(new[] { caption }, wizard.Messages);
        }

        [Theory]
        [InlineData("missing.pfx", InstallerFixture.Password, null, "Указанный сертификат ({0}) не существует.")]
        [InlineData(null, "wrong", null, "Ошибка загрузки сертификата. Указанный файл ({0}) повреждён или не является сертификатом, или неправильно указан пароль.")]
        [InlineData(null, InstallerFixture.Password, "70000", "Значение '70000' не является допустимым номером порта. Номер порта должен быть целым числом от 1 до 65535.")]
        public void CertificatePageReportsErrorAndStays(string certificate, string password, string proxyPort, string error)
        {
            var path = certificate == null ? _fixture.PfxPath : Path.Combine(_fixture.Temp, certificate);
            var wizard = new Wizard(_fixture.NewPath(), path) { Password = password, ProxyPort = proxyPort };
            wizard.Next(3);

            Assert.Equal(new[] { "folder", "certificate" }, wizard.Pages);
            Assert.Equal(new[] { string.Format(error, path) }, wizard.Messages);
            Assert.Null(wizard.Main.Settings.Certificate);
        }

        /// <summary>The download's temp folders (the served files include many\).</summary>
        private static string[] TempDownloads()
        {
            return Directory.GetDirectories(Path.GetTempPath()).Where(d => Directory.Exists(Path.Combine(d, "many"))).ToArray();
        }

        [Fact]
        public void DownloadsEveryFileToFinishAndLeavesDesktopShortcutToEPass()
        {
            var temp = TempDownloads();
            var wizard = new Wizard(Directory.CreateDirectory(_fixture.NewPath()).FullName, _fixture.PfxPath);
            wizard.Next(3);

            Assert.True(wizard.Finished.WaitOne(TimeSpan.FromSeconds(60)));
            Assert.True(SpinWait.SpinUntil(() => wizard.Progress == 100, 5000));
            Assert.Equal(new[] { "folder", "certificate", "progress", "finish" }, wizard.Pages);
            Assert.Equal(new[] { "Внимание." }, wizard.Messages);
            Assert.Equal(temp, TempDownloads());
            foreach (var file in Directory.GetFiles(_fixture.Served, "*", SearchOption.AllDirectories))
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(wizard.Folder + file.Substring(_fixture.Served.Length)));

            wizard.Next(1);

            Assert.True(wizard.Closed);
            var link = File.ReadAllBytes(Path.Combine(_fixture.Desktop, "E-Pass.lnk"));
            Assert.Equal(new Guid("00021401-0000-0000-C000-000000000046"), new Guid(link.Skip(4).Take(16).ToArray()));
            var localBasePath = 76 + BitConverter.ToInt32(link, 76 + 16);
            var target = Path.Combine(wizard.Folder, "EPass.exe");
            Assert.Equal(target + "\0", Encoding.Default.GetString(link, localBasePath, target.Length + 1));
            Assert.True(File.Exists(target));
        }

        [Fact]
        public void FailedDownloadFinishesWithItsErrorInstallsNothingAndLeavesNoShortcut()
        {
            var temp = TempDownloads();
            File.Delete(Path.Combine(_fixture.Desktop, "E-Pass.lnk"));
            var wizard = new Wizard(_fixture.NewPath(), _fixture.PfxPath);
            wizard.OnShown = files => files.Files["missing.txt"] = "00";
            wizard.Next(3);

            Assert.True(wizard.Finished.WaitOne(TimeSpan.FromSeconds(60)));
            wizard.Next(1);

            Assert.Equal(new[] { "folder", "certificate", "progress", "Файл missing.txt не найден." }, wizard.Pages);
            Assert.Empty(wizard.Messages);
            Assert.False(Directory.Exists(wizard.Folder));
            Assert.True(wizard.Closed);
            Assert.False(File.Exists(Path.Combine(_fixture.Desktop, "E-Pass.lnk")));
            Assert.Equal(temp, TempDownloads());
        }

        [Fact]
        public void CancelDuringDownloadStopsItAndCloses()
        {
            var wizard = new Wizard(_fixture.NewPath(), _fixture.PfxPath);
            wizard.OnProgress = files => wizard.Main.CancelCommand.Execute(null);
            wizard.Next(3);

            Assert.True(wizard.Finished.WaitOne(TimeSpan.FromSeconds(60)));
            Assert.True(wizard.Main.IsCanceled);
            Assert.True(wizard.Closed);
            Assert.True(wizard.Progress < 100);
            // The cancel used to delete the temp root itself, which fails with an error (or empties it).
            Assert.Empty(wizard.Messages);
            Assert.False(Directory.Exists(wizard.Folder));
        }

        [Fact]
        public void SerializerReadsPlainAndGzippedRecordsOneAfterAnother()
        {
            var serializer = new DefaultSerializer(typeof(string[]));
            var small = new[] { "a" };
            var big = Enumerable.Repeat("0123456789", 1000).ToArray();
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(small).CopyTo(stream);
                serializer.Serialize(big).CopyTo(stream);
                stream.Position = 0;

                Assert.Equal(0, stream.GetBuffer()[0]);
                Assert.Equal(small, serializer.Deserialize(stream));
                Assert.Equal(1, stream.GetBuffer()[stream.Position]);
                Assert.Equal(big, serializer.Deserialize(stream));
                Assert.Equal(stream.Length, stream.Position);
            }
        }
    }
}
