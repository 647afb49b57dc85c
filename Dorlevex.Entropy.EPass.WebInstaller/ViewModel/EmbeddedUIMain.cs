/*
 * Runs a five-page installer wizard. The Next command moves a private page field from Start
 * through folder selection, certificate selection and download progress to Finish, and publishes a
 * show-message for each page it enters so the views can switch. On the way it checks that the
 * chosen folder can be written to, validates the certificate and proxy input, opens a service
 * session to fetch the file list, and passes that list to a DownloadFiles object whose controller
 * runs and cancels the download. The download's end comes back in as a second call to Next. Server
 * and download errors go through EndWithException, which jumps to Finish and prevents the desktop
 * shortcut.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.ServiceModel;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages;
using Dorlevex.Entropy.EPass.WebInstaller.Model;
using System.Threading;
using System.Windows.Input;
using Dorlevex.Entropy.Client.Transport.WCF;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Utils;
using Dorlevex.Entropy.Shared.Transport.WCF;
using Dorlevex.Utils;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    public class EmbeddedUIMain : WorkspaceViewModel
    {

        /// <summary>
        /// Supplied by the host and set when the user leaves the Start page; this class only ever
        /// calls Set on it, never Reset.
        /// </summary>
        private ManualResetEvent _installStartEvent;
        /// <summary>
        /// Set by Cancel but not by Exit, and exposed read-only through IsCanceled.
        /// </summary>
        private bool _isCanceled;

        private Settings _settings;
        private DownloadFiles _downloadFiles;

        /// <summary>
        /// Starts as Pages.Start, the first enum member, so the wizard begins there without any
        /// explicit assignment.
        /// </summary>
        private Pages _currentPage;
        /// <summary>
        /// Set by EndWithException; CreateShortcut checks it so that a failed install gets no
        /// desktop shortcut.
        /// </summary>
        private bool _endWithError;

        private bool _isNextButtonVisible;
        public bool IsCanceled
        {
            get { return _isCanceled; }
        }
        private bool _isCancelButtonVisible;
        private string _nextButtonContent;

        public EmbeddedUIMain(ManualResetEvent installStartEvent)
        {
            _installStartEvent = installStartEvent;
            IsNextButtonVisible = true;
            IsCancelButtonVisible = true;
            // Initial caption of the Next button; the close caption replaces it once the wizard
            // reaches Finish, through either the DownloadProgress case or EndWithException.
            NextButtonContent = "Далее";

            
            // NextCommand is the wizard's single forward path: it branches on _currentPage, and
            // both the Next button and the download completion subscription below invoke it.
            NextCommand = new RelayCommand(NextCommandExecute, NextCommandCanExecute);
            CancelCommand = new RelayCommand(CancelCommandExecute, CancelCommandCanExecute);
            // Exit has no CanExecute predicate, so RelayCommand always reports it as executable,
            // while Cancel depends on the download state.
            ExitCommand = new RelayCommand(ExitCommandExecute);

            Settings = new Settings();

            // A finished download advances the wizard as if the user had pressed Next, moving from
            // DownloadProgress to Finish; a failed one passes its error along.
            Type<DownloadCompletedMessage>.GetInstance().Subscribe(o => NextCommand.Execute(o));
        }

        /// <summary>
        /// Resolves a property name from a lambda, so the change notifications below use
        /// compile-checked names instead of string literals.
        /// </summary>
        private static PropertyInfo GetProperty<TProperty>(Expression<Func<EmbeddedUIMain, TProperty>> propertyExpression)
        {
            return Type<EmbeddedUIMain>.GetProperty(propertyExpression);
        }


        public bool IsNextButtonVisible
        {
            get { return _isNextButtonVisible; }
            set
            {
                // An equal value returns early, so setting the same state again raises no
                // PropertyChanged; every setter in this class follows the same pattern.
                if (_isNextButtonVisible == value)
                    return;

                _isNextButtonVisible = value;
                OnPropertyChanged(GetProperty(vm => vm.IsNextButtonVisible).Name);
            }
        }

        public bool IsCancelButtonVisible
        {
            get { return _isCancelButtonVisible; }
            set
            {
                if (_isCancelButtonVisible == value)
                    return;

                _isCancelButtonVisible = value;
                OnPropertyChanged(GetProperty(vm => vm.IsCancelButtonVisible).Name);
            }
        }

        public string NextButtonContent
        {
            get { return _nextButtonContent; }
            set
            {
                if (_nextButtonContent == value)
                    return;

                _nextButtonContent = value;
                OnPropertyChanged(GetProperty(vm => vm.NextButtonContent).Name);
            }
        }

        public Settings Settings
        {
            get { return _settings; }
            set
            {
                if (_settings == value)
                    return;

                _settings = value;
                OnPropertyChanged(GetProperty(vm => vm.Settings).Name);
            }
        }

        public DownloadFiles DownloadFiles
        {
            get { return _downloadFiles; }
            set
            {
                if (_downloadFiles == value)
                    return;

                _downloadFiles = value;
                OnPropertyChanged(GetProperty(vm => vm.DownloadFiles).Name);
            }
        }

        public ICommand NextCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }

        /// <summary>
        /// Handles one Next press for the current page. Each case either advances _currentPage and
        /// publishes the next page's message, or breaks early so the user stays on the page to
        /// correct the input. The obj argument is used only on DownloadProgress, where it carries
        /// the download's error text, or null on success.
        /// </summary>
        void NextCommandExecute(object obj)
        {
            switch (_currentPage)
            {
                case Pages.Start:
                    // Releases whatever waits on the host's event as soon as the user leaves
                    // Start, before any folder is chosen.
                    _installStartEvent.Set();
                    _currentPage = Pages.SelectDestinationFolder;
                    Type<ShowSelectFolderMessage>.GetInstance().Publish(Settings);
                    break;

                case Pages.SelectDestinationFolder:
                    try
                    {
                        // Records whether the probe itself created the folder, so the folder can
                        // be removed again and no empty folder is left behind.
                        bool deleteFolder = false;
                        if (!Directory.Exists(Settings.DestinationFolder))
                        {
                            Directory.CreateDirectory(Settings.DestinationFolder);
                            deleteFolder = true;
                        }
                        // Checks write access by creating and then deleting a file inside the
                        // target folder, using the unique file name produced by
                        // Path.GetTempFileName.
                        var tempFile = Path.Combine(Settings.DestinationFolder, Path.GetFileName(Path.GetTempFileName()));
                        var fs = File.Create(tempFile);
                        fs.Close();
                        File.Delete(tempFile);
                        if(deleteFolder)
                            Directory.Delete(Settings.DestinationFolder);
                    }
                    catch 
                    {
                        // Any failure in the probe lands here, whether it comes from creating the
                        // folder, creating or deleting the file, or deleting the folder. The
                        // wizard stays on the folder page.
                        DialogViewModel dialog = new DialogViewModel { DialogCaption = "Нет прав", Message = "У Вас недостаточно прав на установку программы в указанную папку. Пожалуйста, укажите другую папку для установки.", Buttons = DialogViewModel.DialogButtons.Ok };
                        Type<ShowMessageBoxMessage>.GetInstance().Publish(dialog);                        
                        break;
                    }
                    // A folder created by the probe has already been deleted again, so this is
                    // true only for a folder that existed before. The overwrite warning therefore
                    // appears only for existing folders.
                    if (Directory.Exists(Settings.DestinationFolder))
                    {
                        DialogViewModel overwriteDialog = new DialogViewModel { DialogCaption = "Внимание.", Message = "Указанная папка уже существует, при установке данные в ней будут перезаписаны.\n Вы уверены, что хотите установить программу в указанную папку?", Buttons = DialogViewModel.DialogButtons.OkCancel };
                        Type<ShowMessageBoxMessage>.GetInstance().Publish(overwriteDialog);                        
                        // DialogResult is read straight after Publish, so this relies on the
                        // subscriber showing the dialog and setting the result before Publish
                        // returns; false keeps the user on the folder page.
                        if (!overwriteDialog.DialogResult)
                            break;
                    }
                    _currentPage = Pages.SelectCertificate;
                    Type<ShowSelectCertificateMessage>.GetInstance().Publish(Settings);
                    break;

                case Pages.SelectCertificate:
                    // Validation assigns Settings.Certificate only when it succeeds and publishes
                    // its own error otherwise; if Certificate is still null, the wizard stays on
                    // this page.
                    Settings.Controller.ValidateSettingsCommand.Execute(null);
                    if (Settings.Certificate == null)
                        break;

                    // Proxy options are copied only when UseProxy is set. Within that, user name
                    // and password are copied only when Windows credentials are not used, and
                    // address and port only for a custom proxy.
                    var proxyParams = new ClientProxyParameters()
                    {
                        UseProxy = Settings.UseProxy
                    };
                    
                    if( proxyParams.UseProxy )
                    {
                        proxyParams.UseWindowsCredentials = Settings.UseWindowsAccount;
                        if (!proxyParams.UseWindowsCredentials)
                        {
                            proxyParams.UserName = Settings.UserName;
                            proxyParams.Password = Settings.UserPassword;
                        }

                        proxyParams.UseSpecifiedProxy = Settings.UseCustomProxySettings;
                        if( proxyParams.UseSpecifiedProxy )
                        {
                            proxyParams.ProxyAddress = Settings.ProxyAddress;
                            // A port that does not parse as a ushort is silently skipped, and
                            // ProxyPort is then not assigned. For example, "" passes the null
                            // check but fails TryParse, while "8080" becomes 8080.
                            if( Settings.ProxyPort != null )
                            {
                                ushort port;
                                if( ushort.TryParse(Settings.ProxyPort, out port) )
                                {
                                    proxyParams.ProxyPort = port;
                                }
                            }
                        }
                    }
                    
                    var wcfHelper = new WCFHelper(Settings.Certificate, proxyParams);
                    
                    try
                    {
                        //Establish a connection to the server

                        var session = wcfHelper.OpenSession("WSHttpBinding_ICoreService", GetConfigFile());

                        // Requests the file list as a string array over the session just opened.
                        // _currentPage changes only after this returns, so if the call throws, the
                        // page is still SelectCertificate until EndWithException moves it to
                        // Finish.
                        var files = wcfHelper.Communicate<object, string[]>("Dorlevex.Entropy.Shared.Core.Commands.GetFileListCommand", null, "WSHttpBinding_ICoreService", GetConfigFile(), session);
                        _currentPage = Pages.DownloadProgress;
                        // The downloader gets the same certificate, endpoint name, config file and
                        // proxy parameters that the file-list request used.
                        DownloadFiles = new DownloadFiles(Settings.DestinationFolder,
                                                          Settings.Certificate,
                                                          files,
                                                          GetConfigFile(),
                                                          "WSHttpBinding_ICoreService",
                                                          proxyParams);

                        Type<ShowProgressMessage>.GetInstance().Publish(DownloadFiles);

                        //start download
                        if (DownloadFiles.Controller.DownloadFilesCommand.CanExecute(null))
                            DownloadFiles.Controller.DownloadFilesCommand.Execute(null);
                    }
                    catch(CommunicationException ex)
                    {
                        // The CommunicationException handler comes before the general Exception
                        // handler so that it is matched first, and it adds a server-connection
                        // prefix that ends in a newline. Any other exception is reported with no
                        // prefix.
                        string message = "Ошибка связи с сервером. {0}".FormatWith(Environment.NewLine);
                        string errorText = CollectExceptionMessage(message, ex);
                        EndWithException(errorText);

                    }
                    catch (Exception ex)
                    {
                        string info = CollectExceptionMessage(string.Empty, ex);
                        EndWithException(info);
                    }
                    break;

                case Pages.DownloadProgress:
                    _currentPage = Pages.Finish;
                    // Hides Cancel and relabels Next as Close. InvalidateRequerySuggested makes
                    // the command system ask CanExecute again, which re-enables Next now that the
                    // page is no longer DownloadProgress.
                    IsCancelButtonVisible = false;
                    NextButtonContent = "Закрыть";
                    CommandManager.InvalidateRequerySuggested();
                    // obj is the completion message's payload: null means success, and anything
                    // else is cast to string and shown as the error text.
                    if (obj != null)
                        EndWithException((string)obj);
                    else
                        Type<ShowFinishMessage>.GetInstance().Publish(null);
                    break;

                case Pages.Finish:
                    // A Next press on Finish (labelled Close) creates the shortcut and then closes
                    // through the inherited CloseCommand.
                    CreateShortcut();
                    CloseCommand.Execute(null);
                    break;
            }
        }

        /// <summary>
        /// Disables Next only on DownloadProgress, and only while the download controller's cancel
        /// command can still execute; on every other page Next stays enabled.
        /// </summary>
        private bool NextCommandCanExecute(object o)
        {
            bool result = true;
            if (_currentPage == Pages.DownloadProgress
                && DownloadFiles != null
                && DownloadFiles.Controller.CancelDownloadFilesCommand.CanExecute(null))
            {
                result = false;
            }

            return result;
        }

        private bool CancelCommandCanExecute(object o)
        {
            // Cancel is enabled before any DownloadFiles exists, and after that only while the
            // download's cancel command can execute.
            return DownloadFiles == null || (DownloadFiles != null && DownloadFiles.Controller.CancelDownloadFilesCommand.CanExecute(null));
        }

        private void CancelCommandExecute(object o)
        {
            // Recorded before the download is cancelled and the workspace closed, so IsCanceled
            // reads true afterwards.
            _isCanceled = true;
            if (DownloadFiles != null)
                DownloadFiles.Controller.CancelDownloadFilesCommand.Execute(null);
            CloseCommand.Execute(null);
        }

        /// <summary>
        /// Unlike Cancel, Exit checks CanExecute before cancelling the download and leaves
        /// _isCanceled unchanged.
        /// </summary>
        private void ExitCommandExecute(object o)
        {
            if(DownloadFiles != null && DownloadFiles.Controller.CancelDownloadFilesCommand.CanExecute(null))
                DownloadFiles.Controller.CancelDownloadFilesCommand.Execute(null);
            CloseCommand.Execute(null);
        }

        private string GetConfigFile()
        {
            // Resolves the config file next to the executing assembly rather than the working
            // directory, and builds the path again on every call.
            var assemblyPath = Assembly.GetExecutingAssembly().Location;
            var directory = new FileInfo(assemblyPath).DirectoryName;
            return Path.Combine(directory, "EmbeddedUI.config");
        }

        /// <summary>
        /// Puts the prefix before the top message, then adds each nested InnerException message on
        /// its own line. For example, prefix "P: " with message "A" and inner message "B" gives "P:
        /// A", a newline, then "B".
        /// </summary>
        private string CollectExceptionMessage(string prefix, Exception ex)
        {
            var result = "{0}{1}".FormatWith(prefix, ex.Message);
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                result += Environment.NewLine + ex.Message;
            }
            return result;
        }

        private void EndWithException(string message)
        {
            // Marks the failure for CreateShortcut, jumps straight to Finish and publishes the
            // error text; a successful finish publishes null instead.
            _endWithError = true;
            _currentPage = Pages.Finish;
            IsCancelButtonVisible = false;
            NextButtonContent = "Закрыть";
            Type<ShowFinishMessage>.GetInstance().Publish(message);
        }

        private void CreateShortcut()
        {
            if (_endWithError)
                return;
            
            try
            {
                // Targets the installed executable in the folder DownloadFiles wrote to. A failure
                // here is only logged, so closing the wizard still goes ahead.
                ShortcutHelper.CreateDesktopShortcut(Path.Combine(DownloadFiles.DestinationFolder, "EPass.exe"), "E-Pass", "");
            }
            catch (Exception e)
            {
                Logger.LogWithInnerException(e);
            }
        }
    }
}
