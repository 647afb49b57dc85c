using System;
using System.IO;
using System.Threading;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages;
using SolmeTix;

namespace InstallerHost
{
    /// <summary>
    /// Does the host's part of the installer wizard in a console: answers the pages from the command line
    /// and presses Next from the Start page to the end. The server is the one in EmbeddedUI.config.
    /// Usage: InstallerHost.exe folder certificate.pfx password [proxyAddress proxyPort [user password]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // As EmbeddedApplication, over the folder of the parts (see InstallerHost.csproj).
            new CommonBootstrapper(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "parts")).Run();

            var shown = new AutoResetEvent(false);
            var closed = new ManualResetEvent(false);
            var downloading = false;
            var failed = false;
            Type<ShowSelectFolderMessage>.GetInstance().Subscribe(o =>
            {
                ((Settings)o).DestinationFolder = args[0];
                shown.Set();
            }, true);
            Type<ShowSelectCertificateMessage>.GetInstance().Subscribe(o =>
            {
                var settings = (Settings)o;
                settings.CertificatePath = args[1];
                settings.CertificatePassword = args[2];
                settings.UseProxy = settings.UseCustomProxySettings = args.Length > 3;
                if (settings.UseProxy)
                {
                    settings.ProxyAddress = args[3];
                    settings.ProxyPort = args[4];
                    settings.UseWindowsAccount = args.Length < 7;
                    if (!settings.UseWindowsAccount)
                    {
                        settings.UserName = args[5];
                        settings.UserPassword = args[6];
                    }
                }
                shown.Set();
            }, true);
            Type<ShowMessageBoxMessage>.GetInstance().Subscribe(dialog =>
            {
                Console.WriteLine("{0} {1} (да)", dialog.DialogCaption, dialog.Message);
                dialog.DialogResult = true;
            }, true);
            Type<ShowProgressMessage>.GetInstance().Subscribe(o =>
            {
                downloading = true;
                ((DownloadFiles)o).PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "CurrentProgress")
                        Console.WriteLine("{0}%", ((DownloadFiles)o).CurrentProgress);
                };
            }, true);
            Type<ShowErrorMessage>.GetInstance().Subscribe(message => Console.WriteLine("Ошибка: {0}", message), true);
            Type<ShowFinishMessage>.GetInstance().Subscribe(message =>
            {
                Console.WriteLine(message ?? "Установка завершена.");
                failed = message != null;
                shown.Set();
            }, true);

            var main = new EmbeddedUIMain(new ManualResetEvent(false));
            main.RequestClose += (sender, e) => closed.Set();
            while (!closed.WaitOne(0))
            {
                main.NextCommand.Execute(null);
                // A page that stays (its error was printed) shows nothing new; the download shows Finish later.
                if (!closed.WaitOne(0) && !shown.WaitOne(downloading ? Timeout.Infinite : 0))
                    return 1;
            }
            // The finish text is the error of an install that failed.
            return failed ? 1 : 0;
        }
    }
}
