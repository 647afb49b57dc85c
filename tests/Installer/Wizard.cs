extern alias EntropyServerStub;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages;
using Tests.Transport;
using EntropyServer = EntropyServerStub::Dorlevex.Entropy.Stubs.EntropyServer;

namespace Tests.Installer
{
    /// <summary>
    /// Serves a folder with the replacement server, points EmbeddedUI.config beside the installer DLL at it
    /// and writes the client certificate; the desktop of the shortcut is a folder of its own.
    /// </summary>
    public class InstallerFixture : IDisposable
    {
        public const string Password = "secret";
        public readonly string Temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public readonly string Served, PfxPath, Desktop;
        public readonly EntropyServer Server;

        public InstallerFixture()
        {
            Served = Path.Combine(Temp, "served");
            var random = new Random(1);
            foreach (var file in new[] { "EPass.exe", "binary/a.dll", "binary/b.dll", "data/big.bin" })
            {
                var bytes = new byte[20000];
                random.NextBytes(bytes);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Served, file)));
                File.WriteAllBytes(Path.Combine(Served, file), bytes);
            }
            File.WriteAllText(Path.Combine(Served, "readme.txt"), "readme");
            Directory.CreateDirectory(Path.Combine(Served, "many"));
            for (var i = 0; i < 40; i++)
                File.WriteAllText(Path.Combine(Served, "many", i + ".txt"), i.ToString());
            Server = new EntropyServer(Served, EntropyServerFixture.FreePort(), EntropyServerFixture.FreePort());
            Server.Start();

            // The DLL's folder may be a shadow copy of the output, which holds the built EmbeddedUI.config.
            var assembly = typeof(EmbeddedUIMain).Assembly;
            var config = File.ReadAllText(Path.Combine(Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath), "EmbeddedUI.config"));
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(assembly.Location), "EmbeddedUI.config"), Regex.Replace(config, @"http://127\.0\.0\.1:\d+/ws/CoreService", Server.WsAddress));

            PfxPath = Path.Combine(Temp, "client.pfx");
            File.WriteAllBytes(PfxPath, TestCertificates.Issued.Export(X509ContentType.Pfx, Password));
            Desktop = Directory.CreateDirectory(Path.Combine(Temp, "Desktop")).FullName;
            // Mono's DesktopDirectory.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Desktop);
        }

        public string NewPath()
        {
            return Path.Combine(Temp, Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Temp, true);
        }
    }

    /// <summary>
    /// Does the host's part as examples/InstallerHost does: answers the pages of the running test's
    /// EmbeddedUIMain and records what the wizard showed.
    /// </summary>
    internal class Wizard
    {
        private static Wizard _current;
        public readonly EmbeddedUIMain Main;
        public readonly List<string> Pages = new List<string>();
        public readonly List<string> Messages = new List<string>();
        public readonly ManualResetEvent Finished = new ManualResetEvent(false);
        public string Folder, Certificate, Password = InstallerFixture.Password, ProxyPort;
        public bool Answer = true, Closed;
        public int Progress;
        public Action<DownloadFiles> OnProgress = files => { }, OnShown = files => { };

        static Wizard()
        {
            Type<ShowSelectFolderMessage>.GetInstance().Subscribe(o => _current.Show("folder", o), true);
            Type<ShowSelectCertificateMessage>.GetInstance().Subscribe(o => _current.Show("certificate", o), true);
            Type<ShowProgressMessage>.GetInstance().Subscribe(o => _current.Show("progress", o), true);
            Type<ShowFinishMessage>.GetInstance().Subscribe(text =>
            {
                _current.Pages.Add(text ?? "finish");
                _current.Finished.Set();
            }, true);
            Type<ShowErrorMessage>.GetInstance().Subscribe(text => _current.Messages.Add(text), true);
            Type<ShowMessageBoxMessage>.GetInstance().Subscribe(dialog =>
            {
                _current.Messages.Add(dialog.DialogCaption);
                dialog.DialogResult = _current.Answer;
            }, true);
        }

        public Wizard(string folder, string certificate)
        {
            // Earlier tests' wizards still step on DownloadCompletedMessage while they live: their
            // Next does nothing from now on.
            if (_current != null)
                typeof(EmbeddedUIMain).GetProperty("NextCommand").SetValue(_current.Main, new RelayCommand(o => { }));
            Folder = folder;
            Certificate = certificate;
            _current = this;
            Main = new EmbeddedUIMain(new ManualResetEvent(false));
            Main.RequestClose += (sender, e) => Closed = true;
        }

        public void Next(int times)
        {
            for (var i = 0; i < times; i++)
                Main.NextCommand.Execute(null);
        }

        private void Show(string page, object payload)
        {
            var settings = payload as Settings;
            if (page == "folder")
                settings.DestinationFolder = Folder;
            if (page == "certificate")
            {
                settings.CertificatePath = Certificate;
                settings.CertificatePassword = Password;
                settings.UseProxy = settings.UseCustomProxySettings = ProxyPort != null;
                settings.ProxyAddress = "127.0.0.1";
                settings.ProxyPort = ProxyPort;
            }
            if (page == "progress")
            {
                var files = (DownloadFiles)payload;
                OnShown(files);
                files.PropertyChanged += (sender, e) =>
                {
                    Progress = Math.Max(Progress, files.CurrentProgress);
                    OnProgress(files);
                };
            }
            Pages.Add(page);
        }
    }
}
