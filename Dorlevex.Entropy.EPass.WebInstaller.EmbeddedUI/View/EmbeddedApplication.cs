using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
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

            // The current page above, Next and Cancel of EmbeddedUIMain below.
            var page = new ContentControl { Content = "Установка E-Pass.", Margin = new Thickness(10) };
            var next = CommandButton("NextCommand", "IsNextButtonVisible");
            next.SetBinding(ContentControl.ContentProperty, "NextButtonContent");
            var cancel = CommandButton("CancelCommand", "IsCancelButtonVisible");
            cancel.Content = "Отмена";
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Children = { next, cancel } };
            DockPanel.SetDock(buttons, Dock.Bottom);
            var window = new Window { Title = "E-Pass", Width = 450, SizeToContent = SizeToContent.Height, Content = new DockPanel { Children = { buttons, page } } };

            // Each page binds to the payload of its message: Settings, then DownloadFiles.
            Type<ShowSelectFolderMessage>.GetInstance().Subscribe(o => page.Content = Page(o, "Папка установки:", Field(new TextBox(), TextBox.TextProperty, "DestinationFolder")), true);
            Type<ShowSelectCertificateMessage>.GetInstance().Subscribe(o => page.Content = Page(o,
                "Файл сертификата:", Field(new TextBox(), TextBox.TextProperty, "CertificatePath"),
                "Пароль сертификата:", Password(p => ((Settings)o).CertificatePassword = p, null),
                Field(new CheckBox { Content = "Использовать прокси-сервер" }, ToggleButton.IsCheckedProperty, "UseProxy"),
                Field(new CheckBox { Content = "Указать адрес прокси-сервера" }, ToggleButton.IsCheckedProperty, "UseCustomProxySettings", "UseProxy"),
                "Адрес прокси-сервера:", Field(new TextBox(), TextBox.TextProperty, "ProxyAddress", "AllowProxySettingsInput"),
                "Порт:", Field(new TextBox(), TextBox.TextProperty, "ProxyPort", "AllowProxySettingsInput"),
                Field(new CheckBox { Content = "Использовать учётную запись Windows" }, ToggleButton.IsCheckedProperty, "UseWindowsAccount", "UseProxy"),
                "Имя пользователя:", Field(new TextBox(), TextBox.TextProperty, "UserName", "AllowUserCredentialsInput"),
                "Пароль:", Password(p => ((Settings)o).UserPassword = p, "AllowUserCredentialsInput")), true);
            Type<ShowProgressMessage>.GetInstance().Subscribe(o =>
            {
                var progress = new ProgressBar { Height = 20 };
                // CurrentProgress has no public setter: one way only.
                progress.SetBinding(RangeBase.ValueProperty, new Binding("CurrentProgress") { Mode = BindingMode.OneWay });
                page.Content = Page(o, "Загрузка файлов:", progress);
            }, true);
            Type<ShowFinishMessage>.GetInstance().Subscribe(o => page.Content = Page(null, o ?? "Установка завершена."), true);
            Type<ShowErrorMessage>.GetInstance().Subscribe(o => MessageBox.Show(window, o), true);
            Type<ShowMessageBoxMessage>.GetInstance().Subscribe(d => d.DialogResult = MessageBox.Show(window, d.Message, d.DialogCaption,
                d.Buttons == DialogViewModel.DialogButtons.Ok ? MessageBoxButton.OK : MessageBoxButton.OKCancel) == MessageBoxResult.OK, true);

            EmbeddedUIMain = new EmbeddedUIMain(InstallStartEvent);
            EmbeddedUIMain.RequestClose += (sender, args) => Shutdown();
            window.DataContext = EmbeddedUIMain;
            MainWindow = window;
            window.Show();
        }

        private static Button CommandButton(string command, string isVisible)
        {
            var button = new Button { MinWidth = 75, Margin = new Thickness(5) };
            button.SetBinding(ButtonBase.CommandProperty, command);
            button.SetBinding(UIElement.VisibilityProperty, new Binding(isVisible) { Converter = new BooleanToVisibilityConverter() });
            return button;
        }

        /// <summary>
        /// A page over its view model: the strings become captions, the rest is shown as it is.
        /// </summary>
        private static StackPanel Page(object viewModel, params object[] items)
        {
            var panel = new StackPanel { DataContext = viewModel };
            foreach (var item in items)
                panel.Children.Add(item as UIElement ?? new TextBlock { Text = (string)item, TextWrapping = TextWrapping.Wrap });
            return panel;
        }

        private static UIElement Field(FrameworkElement element, DependencyProperty property, string path, string isEnabled = null)
        {
            if (property != null)
                element.SetBinding(property, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            if (isEnabled != null)
                element.SetBinding(UIElement.IsEnabledProperty, isEnabled);
            return element;
        }

        /// <summary>
        /// PasswordBox.Password can't be bound: the box sets the view model's property itself.
        /// </summary>
        private static UIElement Password(Action<string> set, string isEnabled)
        {
            var box = new PasswordBox();
            box.PasswordChanged += (sender, e) => set(box.Password);
            return Field(box, null, null, isEnabled);
        }
    }
}
