using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages;
using SolmeTix;

namespace Dorlevex.Entropy.EPass.WebInstaller.View
{
    /// <summary>
    /// WPF application of the embedded UI: builds the container over its own folder, shows
    /// EmbeddedUIMain in a window, answers its messages and shuts down when it asks to close.
    /// </summary>
    public class EmbeddedApplication : Application
    {
        /// <summary>
        /// Set by EmbeddedUI after construction and before Run; passed to EmbeddedUIMain at startup.
        /// </summary>
        public ManualResetEvent InstallStartEvent { get; set; }

        public EmbeddedUIMain EmbeddedUIMain { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new CommonBootstrapper(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).Run();

            var window = new Window { Title = "E-Pass" };
            Type<ShowSelectFolderMessage>.GetInstance().Subscribe(o => window.Content = o, true);
            Type<ShowSelectCertificateMessage>.GetInstance().Subscribe(o => window.Content = o, true);
            Type<ShowProgressMessage>.GetInstance().Subscribe(o => window.Content = o, true);
            Type<ShowFinishMessage>.GetInstance().Subscribe(o => window.Content = o ?? "Установка завершена.", true);
            Type<ShowErrorMessage>.GetInstance().Subscribe(o => MessageBox.Show(window, o), true);
            Type<ShowMessageBoxMessage>.GetInstance().Subscribe(d => d.DialogResult = MessageBox.Show(window, d.Message, d.DialogCaption,
                d.Buttons == DialogViewModel.DialogButtons.Ok ? MessageBoxButton.OK : MessageBoxButton.OKCancel) == MessageBoxResult.OK, true);

            EmbeddedUIMain = new EmbeddedUIMain(InstallStartEvent);
            EmbeddedUIMain.RequestClose += (sender, args) => Shutdown();
            window.Content = EmbeddedUIMain;
            MainWindow = window;
            window.Show();
        }
    }
}
