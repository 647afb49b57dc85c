/*
 * Holds the wizard's user input as a change-notifying view model and validates it through a paired
 * controller. Settings stores the destination folder, the certificate file and password, and the
 * proxy choices, and it exposes two derived flags that mirror the conditions under which proxy
 * values are used. The constructor registers those flags as dependent on their inputs, sets the
 * default destination and creates the SettingsController. When the main view model runs the
 * controller's validate command, the controller loads the certificate and checks the proxy port. A
 * successful validation fills Certificate, which the main view model then reads.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Dorlevex.Entropy.Client.Transport.WCF;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages;
using Dorlevex.Entropy.EPass.WebInstaller.Model;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    public class Settings : ViewModelBase
    {
        private string _certificatePath;
        private string _certificatePassword;
        private bool _useProxy;
        private bool _useWindowsAccount;
        private string _userName;
        private string _userPassword;
        /// <summary>
        /// Remains null until validation succeeds; the main view model treats null as "not
        /// validated yet".
        /// </summary>
        private ClientCertificateInfo _certificate;
        private string _destinationFolder;
        private SettingsController _controller;
        private bool _useCustomProxySettings;
        private string _proxyAddress;
        /// <summary>
        /// Kept as raw text; it is parsed only during validation and when the proxy parameters are
        /// built.
        /// </summary>
        private string _proxyPort;

        public Settings()
        {
            // Each computed flag is registered against both inputs it reads, because the flags
            // have no setter that could raise a change notification themselves.
            RegisterDependentProperty(GetProperty(vm => vm.UseWindowsAccount).Name, GetProperty(vm => vm.AllowUserCredentialsInput).Name);
            RegisterDependentProperty(GetProperty(vm => vm.UseProxy).Name, GetProperty(vm => vm.AllowUserCredentialsInput).Name);
            
            RegisterDependentProperty(GetProperty(vm => vm.UseCustomProxySettings).Name, GetProperty(vm => vm.AllowProxySettingsInput).Name);
            RegisterDependentProperty(GetProperty(vm => vm.UseProxy).Name, GetProperty(vm => vm.AllowProxySettingsInput).Name);
            
            // The default target is Program Files\Dorlevex\EPass, which usually needs elevated
            // rights, so the write probe matters.
            DestinationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Dorlevex", "EPass");
            // The controller keeps a reference to this instance and reads its current values each
            // time validation runs.
            Controller = new SettingsController(this);
        }

        private static PropertyInfo GetProperty<TProperty>(Expression<Func<Settings, TProperty>> propertyExpression)
        {
            return Type<Settings>.GetProperty(propertyExpression);
        }

        public SettingsController Controller
        {
            get { return _controller; }
            set
            {
                if (_controller == value)
                    return;

                _controller = value;
                OnPropertyChanged(GetProperty(vm => vm.Controller).Name);
            }
        }    

        public string CertificatePath
        {
            get { return _certificatePath; }
            set
            {
                if (_certificatePath == value)
                    return;

                _certificatePath = value;
                OnPropertyChanged(GetProperty(vm => vm.CertificatePath).Name);
            }
        }

        public string CertificatePassword
        {
            get { return _certificatePassword; }
            set
            {
                if (_certificatePassword == value)
                    return;

                _certificatePassword = value;
                OnPropertyChanged(GetProperty(vm => vm.CertificatePassword).Name);
            }
        }

        public bool UseProxy
        {
            get { return _useProxy; }
            set
            {
                if (_useProxy == value)
                    return;

                _useProxy = value;
                OnPropertyChanged(GetProperty(vm => vm.UseProxy).Name);
            }
        }

        public bool UseWindowsAccount
        {
            get { return _useWindowsAccount; }
            set
            {
                if (_useWindowsAccount == value)
                    return;

                _useWindowsAccount = value;
                OnPropertyChanged(GetProperty(vm => vm.UseWindowsAccount).Name);
            }
        }
        /// <summary>
        /// True only when UseProxy is true and UseWindowsAccount is false, which is the case in
        /// which EmbeddedUIMain copies UserName and UserPassword into the proxy parameters.
        /// </summary>
        public bool AllowUserCredentialsInput
        {
            get { return UseProxy && !UseWindowsAccount; }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName == value)
                    return;

                _userName = value;
                OnPropertyChanged(GetProperty(vm => vm.UserName).Name);
            }
        }

        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                if (_userPassword == value)
                    return;

                _userPassword = value;
                OnPropertyChanged(GetProperty(vm => vm.UserPassword).Name);
            }
        }

        public bool UseCustomProxySettings
        {
            get { return _useCustomProxySettings; }
            set
            {
                if (_useCustomProxySettings == value)
                    return;

                _useCustomProxySettings = value;
                OnPropertyChanged(GetProperty(vm => vm.UseCustomProxySettings).Name);
            }
        }

        /// <summary>
        /// True when both UseProxy and UseCustomProxySettings are set. This is the same condition
        /// under which EmbeddedUIMain copies the address and port and the controller checks the
        /// port.
        /// </summary>
        public bool AllowProxySettingsInput
        {
            get { return UseProxy && UseCustomProxySettings; }
        }

        public string ProxyAddress
        {
            get { return _proxyAddress; }
            set
            {
                if (_proxyAddress == value)
                    return;
                _proxyAddress = value;
                OnPropertyChanged(GetProperty(vm => vm.ProxyAddress).Name);
            }
        }

        public string ProxyPort
        {
            get { return _proxyPort; }
            set
            {
                if (_proxyPort == value)
                    return;

                _proxyPort = value;
                OnPropertyChanged(GetProperty(vm => vm.ProxyPort).Name);
            }

        }

        public ClientCertificateInfo Certificate
        {
            get { return _certificate; }
            // The setter is internal, so code outside the assembly can only read Certificate; in
            // the shown code only SettingsController assigns it, after a successful validation.
            internal set
            {
                if (_certificate == value)
                    return;

                _certificate = value;
                OnPropertyChanged(GetProperty(vm => vm.Certificate).Name);
            }
        }

        public string DestinationFolder
        {
            get { return _destinationFolder; }
            set
            {
                if (_destinationFolder == value)
                    return;

                _destinationFolder = value;
                OnPropertyChanged(GetProperty(vm => vm.DestinationFolder).Name);
            }
        }
    }

    /// <summary>
    /// Validates a Settings instance in place: each run reads the instance's current values and
    /// writes back only Certificate.
    /// </summary>
    public class SettingsController
    {
        private Settings _settings;
        
        public SettingsController(Settings settings)
        {
            _settings = settings;
            ValidateSettingsCommand = new RelayCommand(ValidateSettingsCommandExecute, ValidateSettingsCommandCanExecute);
        }

        public ICommand ValidateSettingsCommand { get; private set; }
        
        /// <summary>
        /// Always returns true, so the validate command is never disabled.
        /// </summary>
        private bool ValidateSettingsCommandCanExecute(object o)
        {
            return true;
        }

        private void ValidateSettingsCommandExecute(object o)
        {
            try
            {
                // Loads and wraps the certificate first. Any exception from this step is caught
                // below and its message is published, and Certificate keeps its previous value.
                var info = new ClientCertificateInfo(CertificateHelper.TryLoadCertificate(_settings.CertificatePath, _settings.CertificatePassword));

                // The port is checked only for a custom proxy with a non-blank entry. For example,
                // "8080" passes, "0" parses but is rejected, and "70000" and "abc" fail TryParse.
                // Each rejection publishes an error and returns before Certificate is set.
                if (_settings.UseProxy && _settings.UseCustomProxySettings && !string.IsNullOrWhiteSpace(_settings.ProxyPort))
                {
                    ushort port;
                    if (!ushort.TryParse(_settings.ProxyPort, out port) || port == 0)
                    {
                        Type<ShowErrorMessage>.GetInstance().Publish(string.Format("Значение '{0}' не является допустимым номером порта. Номер порта должен быть целым числом от 1 до {1}.", _settings.ProxyPort, ushort.MaxValue));
                        return;
                    }
                }

                // Reached only when the certificate loaded and the port is either absent or in the
                // range 1 to 65535.
                _settings.Certificate = info;
            }
            catch (Exception ex)
            {
                Type<ShowErrorMessage>.GetInstance().Publish(ex.Message);
            }
        }

    }
}
