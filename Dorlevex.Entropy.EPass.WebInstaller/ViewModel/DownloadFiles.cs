/*
 * Downloads a list of installer files in the background and places them in a destination folder.
 * DownloadFiles holds the inputs parsed in its constructor and the progress value a view binds to,
 * and DownloadFilesController owns the BackgroundWorker and the commands that start and cancel it.
 * Each file is fetched either over HTTP with an MD5 check or through a WCF session, then written
 * to a random temporary folder. Only after every file has arrived are they all moved into the
 * destination. A failure or cancellation deletes the staged files, and completion publishes a
 * DownloadCompletedMessage carrying the error text or null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using Dorlevex.Entropy.Client.Transport.WCF;
using Dorlevex.Entropy.EPass.WebInstaller.Model;
using Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages;
using Dorlevex.Entropy.Shared.Transport.WCF;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    public class DownloadFiles : ViewModelBase
    {
        private int _currentProgress;
        private string _destinationFolder;
        private Dictionary<string, string> _files;
        private ClientCertificateInfo _certificate;

        DownloadFilesController _controller;

        private string _config;
        private string _endPointName;
        private ClientProxyParameters _proxyParameters;

        private Uri _webAddress;

        /// <summary>
        /// files[0] must be the base web address. Each later entry has the form relativeName:hash
        /// and is split on ':', using only the first two parts, so an entry without ':' throws
        /// IndexOutOfRangeException and a repeated name keeps its last hash.
        /// </summary>
        public DownloadFiles(string destinationFolder, ClientCertificateInfo certificate, string[] files, string config, string endPointName, ClientProxyParameters proxyParameters)
        {
            _destinationFolder = destinationFolder;
            _certificate = certificate;
            _webAddress = new Uri(files[0]);
            _files = new Dictionary<string, string>();
            for (int i = 1; i < files.Length; i++)
            {
                string[] s = files[i].Split(':');
                _files[s[0]] = s[1];
            }
            _config = config;
            _endPointName = endPointName;
            _proxyParameters = proxyParameters;

            // The controller keeps a reference back to this object to read its inputs and to write
            // CurrentProgress.
            Controller = new DownloadFilesController(this);
        }

        public string Config
        {
            get
            {
                return _config;
            }
        }

        public string EndPointName
        {
            get
            {
                return _endPointName;
            }
        }

        public DownloadFilesController Controller
        {
            get
            {
                return _controller;
            }
            private set
            {
                if (Equals(_controller, value))
                {
                    return;
                }

                _controller = value;
                OnPropertyChanged(Type<DownloadFiles>.GetProperty(vm => vm.Controller).Name);
            }
        }

        public int CurrentProgress
        {
            get
            {
                return _currentProgress;
            }
            // Written by the controller's ProgressChanged handler. An equal value raises no
            // notification.
            internal set
            {
                if (_currentProgress != value)
                {
                    _currentProgress = value;
                    OnPropertyChanged(Type<DownloadFiles>.GetProperty(files => files.CurrentProgress).Name);
                }
            }
        }
        public ClientCertificateInfo Certificate
        {
            get
            {
                return _certificate;
            }
        }

        public string DestinationFolder
        {
            get
            {
                return _destinationFolder;
            }
        }

        /// <summary>
        /// Maps a relative file name to its expected hash, written in BitConverter.ToString form:
        /// uppercase hex pairs joined by hyphens.
        /// </summary>
        public Dictionary<string, string> Files
        {
            get
            {
                return _files;
            }
        }

        public ClientProxyParameters ProxyParameters
        {
            get
            {
                return _proxyParameters;
            }
        }

        /// <summary>
        /// Its string form is concatenated directly with the file name, so it must end with '/' for
        /// the request address to be well formed.
        /// </summary>
        public Uri WebAddress
        {
            get
            {
                return _webAddress;
            }
        }
    }

    public class DownloadFilesController
    {
        private readonly DownloadFiles _downloadFiles;
        private readonly BackgroundWorker _worker;

        public DownloadFilesController(DownloadFiles downloadFiles)
        {
            _downloadFiles = downloadFiles;

            // The lambdas read _worker when they run, so assigning it below is enough. CanExecute
            // is false while the worker is busy, which keeps a second RunWorkerAsync call from
            // throwing InvalidOperationException.
            DownloadFilesCommand = new RelayCommand((o) => _worker.RunWorkerAsync(), (o) => !_worker.IsBusy);
            CancelDownloadFilesCommand = new RelayCommand(CancelDownloadFilesCommandExecute, CancelDownloadFilesCommandCanExecute);

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += DoWork;
            _worker.ProgressChanged += ProgressChanged;
            _worker.RunWorkerCompleted += WorkerOnRunWorkerCompleted;
            // Cancellation is checked only between files, so a transfer that is already under way
            // runs to its end first.
            _worker.WorkerSupportsCancellation = true;
        }

        public System.Windows.Input.ICommand DownloadFilesCommand { get; private set; }

        public System.Windows.Input.ICommand CancelDownloadFilesCommand { get; private set; }

        /// <summary>
        /// Runs on a worker thread. An exception escaping here is handed by BackgroundWorker to
        /// WorkerOnRunWorkerCompleted as e.Error.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
            var worker = sender as BackgroundWorker;

            // Returning normally here means completion is still published, with null as its text.
            if (_downloadFiles.Certificate == null)
            {
                Type<ShowErrorMessage>.GetInstance().Publish("Не указан сертификат.");
                return;
            }

            // Files are staged under a random temp folder, so the destination is untouched unless
            // every file downloads.
            string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            // Maps each relative name to its staged path. It drives both the final move and the
            // cleanup.
            Dictionary<string, string> downloadedFiles = new Dictionary<string, string>();

            try
            {
                WCFHelper wcfHelper = new WCFHelper(_downloadFiles.Certificate, _downloadFiles.ProxyParameters);
                EntropySession session = wcfHelper.OpenSession(_downloadFiles.EndPointName, _downloadFiles.Config);
                int j = 0;
                // Each exception on the HTTP path decrements this counter. Once it reaches zero,
                // HTTP is skipped for all remaining files and WCF is used. A hash mismatch does
                // not decrement it.
                int md5TryCount = 5;
                var md5 = MD5.Create();
                foreach (var keyValuePair in _downloadFiles.Files)
                {
                    if (worker.CancellationPending)
                    {
                        CancelDownloadFiles(tempFolder, downloadedFiles.Values);
                        e.Cancel = true;
                        return;
                    }

                    string relativeName = keyValuePair.Key;
                    MemoryStream stream = null;

                    if (md5TryCount > 0)
                    {
                        try
                        {
                            #region Скачивание файлов

                            // Only names under "binary\" are tried over HTTP. Others leave stream
                            // null and go straight to WCF.
                            if (relativeName.StartsWith("binary\\"))
                            {
                                string fileName = relativeName.Substring("binary\\".Length);

                                // For example, "binary\lib\a.dll" becomes "lib/a.dll" appended to
                                // the base address.
                                string addr = _downloadFiles.WebAddress + fileName.Replace('\\', '/');

                                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(addr);
                                request.Method = "GET";
                                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                                // An empty body throws, so the catch counts a failure and WCF is
                                // used. An unknown length of -1 is still read.
                                if (response.ContentLength == 0)
                                {
                                    throw new FileNotFoundException();
                                }
                                Stream responseStream = response.GetResponseStream();
                                if (responseStream == null)
                                {
                                    throw new Exception("Unable to get response stream.");
                                }
                                byte[] buffer = new byte[1024 * 100];
                                stream = new MemoryStream();
                                while (true)
                                {
                                    int readBytes = responseStream.Read(buffer, 0, 1024 * 100);
                                    if (readBytes == 0)
                                    {
                                        break;
                                    }
                                    stream.Write(buffer, 0, readBytes);
                                }
                                response.Close();
                                // Rewound so the hash covers the whole body.
                                stream.Position = 0;

                                string fileHash = BitConverter.ToString(md5.ComputeHash(stream));
                                // On a mismatch the stream is dropped and the file is fetched
                                // through WCF instead.
                                if (fileHash != keyValuePair.Value)
                                {
                                    stream = null;
                                }
                                else
                                {
                                    // Rewound again so CopyTo below writes every byte.
                                    stream.Position = 0;
                                }
                            }

                            #endregion
                        }
                        catch
                        {
                            --md5TryCount;
                            stream = null;
                        }
                    }

                    if (stream == null)
                    {
                        // Allows one retry after the server reports the session as not found.
                        int tryCount = 2;
                        while (true)
                        {
                            try
                            {
                                // Reopens the session after a fault cleared it below.
                                if (session == null)
                                {
                                    session = wcfHelper.OpenSession(_downloadFiles.EndPointName, _downloadFiles.Config);
                                }

                                // With no config, the overload without endpoint and session
                                // arguments is used.
                                if (string.IsNullOrEmpty(_downloadFiles.Config))
                                {
                                    stream = wcfHelper.Communicate<string, MemoryStream>("Dorlevex.Entropy.Shared.Core.Commands.DownloadFileCommand", relativeName);
                                }
                                else
                                {
                                    stream = wcfHelper.Communicate<string, MemoryStream>("Dorlevex.Entropy.Shared.Core.Commands.DownloadFileCommand", relativeName, _downloadFiles.EndPointName, _downloadFiles.Config, session);
                                }
                                break;
                            }
                            catch (FaultException<SessionFault> e2)
                            {
                                session = null;
                                // Only NotFound is retried, once. Any other fault code, a second
                                // NotFound, or a non-fault exception propagates to the outer
                                // catch.
                                if (e2.Detail.FaultCode != SessionFaultCodeEnum.NotFound)
                                {
                                    throw;
                                }
                                --tryCount;
                                if (tryCount <= 0)
                                {
                                    throw;
                                }
                            }
                        }

                        if (stream == null)
                        {
                            throw new FileNotFoundException("Указанный файл не найден на сервере");
                        }
                    }

                    // Resolves the name inside the temp folder, rejecting names that would escape
                    // it.
                    string fullPath = CombineInsideFolder(tempFolder, relativeName);
                    FileInfo newFile = new FileInfo(fullPath);
                    if (!newFile.Directory.Exists)
                    {
                        Directory.CreateDirectory(newFile.Directory.FullName);
                    }
                    using (FileStream localStream = new FileStream(fullPath, FileMode.Create, FileAccess.Write))
                    {
                        stream.CopyTo(localStream);
                    }
                    downloadedFiles.Add(relativeName, fullPath);

                    // For example, with 4 files, finishing the second (j = 1) gives 2 / 4 * 100 =
                    // 50.
                    double currentProgress = (double)(j + 1) / _downloadFiles.Files.Count * 100.0;
                    worker.ReportProgress((int)currentProgress);

                    ++j;
                }


                // The move phase starts only after every file has been staged.
                if (!Directory.Exists(_downloadFiles.DestinationFolder))
                {
                    Directory.CreateDirectory(_downloadFiles.DestinationFolder);
                }

                foreach (var keyValuePair in downloadedFiles)
                {
                    var fromFileInfo = new FileInfo(keyValuePair.Value);
                    var toFileInfo = new FileInfo(CombineInsideFolder(_downloadFiles.DestinationFolder, keyValuePair.Key));
                    if (!Directory.Exists(toFileInfo.DirectoryName))
                    {
                        Directory.CreateDirectory(toFileInfo.DirectoryName);
                    }
                    // FileInfo.MoveTo fails if the target exists, so an older copy is deleted
                    // first.
                    if (toFileInfo.Exists)
                    {
                        toFileInfo.Delete();
                    }
                    fromFileInfo.MoveTo(toFileInfo.FullName);
                }
                Directory.Delete(tempFolder, true);
            }
            catch (Exception)
            {
                // Removes the staged files and temp folder, then rethrows so the error reaches
                // RunWorkerCompleted. If the failure happens during the move phase, files already
                // moved stay in the destination, because their staged paths no longer exist.
                CancelDownloadFiles(tempFolder, downloadedFiles.Values);
                throw;
            }
        }

        /// <summary>
        /// Returns the absolute path of relativeName under baseFolder, or throws
        /// UnauthorizedAccessException if the resolved path lies outside it.
        /// </summary>
        private static string CombineInsideFolder(string baseFolder, string relativeName)
        {
            string basePath = Path.GetFullPath(baseFolder);
            // The trailing separator stops a sibling such as "abc2" from passing the prefix test
            // against "abc".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativeName));
            // For example, "..\x.dll" resolves to the parent folder, fails this case-insensitive
            // prefix test and throws.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Недопустимое имя файла: " + relativeName);
            }
            return fullPath;
        }

        /// <summary>
        /// Deletes the listed staged files and then the whole temp folder. Deleting a file that no
        /// longer exists does nothing.
        /// </summary>
        private void CancelDownloadFiles(string tempFolder, IEnumerable<string> downloadedFiles)
        {
            foreach (string file in downloadedFiles)
            {
                var f = new FileInfo(file);
                f.Delete();
            }
            if (Directory.Exists(tempFolder))
            {
                Directory.Delete(tempFolder, true);
            }
        }

        /// <summary>
        /// BackgroundWorker raises this through the context that started it, so a start from the UI
        /// thread updates the bound property there.
        /// </summary>
        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            _downloadFiles.CurrentProgress = e.ProgressPercentage;
        }

        private void WorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Publishes null on success, on cancellation and when the certificate was missing;
            // otherwise it publishes the exception message.
            Type<DownloadCompletedMessage>.GetInstance().Publish(e.Error == null ? null : e.Error.Message);
        }

        private bool CancelDownloadFilesCommandCanExecute(object o)
        {
            return _worker.IsBusy;
        }

        private void CancelDownloadFilesCommandExecute(object o)
        {
            _worker.CancelAsync();
        }
    }
}
