/*
 * Runs an application with its own dispatcher on a separate STA thread as the installer's embedded
 * UI. Initialize starts that thread and blocks until the application signals the start event or
 * exits, cancelling the install if it exits first. Error, warning and info messages go to the
 * logger, and Shutdown asks the application to exit through its dispatcher, then joins the thread.
 */
using System;
using System.Linq;
using System.Threading;

using Dorlevex.Utils;

using Microsoft.Deployment.WindowsInstaller;

using Dorlevex.Entropy.EPass.WebInstaller.View;

namespace Dorlevex.Entropy.EPass.WebInstaller.EmbeddedUI
{
    public class EmbeddedUI : IEmbeddedUI
    {
        private Thread _applicationThread;
        private EmbeddedApplication _application;
        /// <summary>
        /// Handed to the application; Initialize waits on it alongside the exit event.
        /// </summary>
        private ManualResetEvent _installStartEvent;
        /// <summary>
        /// Set only once the application's Run loop has returned.
        /// </summary>
        private ManualResetEvent _installExitEvent;

        public bool Initialize(Session session, string resourcePath, ref InstallUIOptions internalUILevel)
        {
            if (session != null)
            {
                // With a null session these checks are skipped; otherwise the embedded UI is
                // declined unless full UI was requested.
                if ((internalUILevel & InstallUIOptions.Full) != InstallUIOptions.Full)
                    return false;

                // A REMOVE value of All, compared case-insensitively, also declines the embedded
                // UI.
                if (string.Equals(session["REMOVE"], "All", StringComparison.OrdinalIgnoreCase))
                    return false;
            }

            _installStartEvent = new System.Threading.ManualResetEvent(false);
            _installExitEvent = new System.Threading.ManualResetEvent(false);

            _applicationThread = new System.Threading.Thread(Run);
            _applicationThread.SetApartmentState(ApartmentState.STA);
            _applicationThread.Start();

            // Index 1 means the UI closed before it signalled the start event.
            int waitResult = WaitHandle.WaitAny(new WaitHandle[] { _installStartEvent, _installExitEvent });
            if (waitResult == 1)
                throw new InstallCanceledException();

            // The installer keeps only source-resolution UI while this UI shows the rest.
            internalUILevel = InstallUIOptions.SourceResolutionOnly;

            return true;
        }

        public MessageResult ProcessMessage(InstallMessage messageType, Record messageRecord, MessageButtons buttons, MessageIcon icon, MessageDefaultButton defaultButton)
        {
            switch (messageType)
            {
                case InstallMessage.Error:
                case InstallMessage.Warning:
                case InstallMessage.Info:
                    LogMessage(string.Format("{0}: {1}", messageType, messageRecord));
                    break;
            }

            // Each message waits for the UI thread to exit before answering OK.
            _installExitEvent.WaitOne();
            return MessageResult.OK;
        }

        public void Shutdown()
        {
            // The exit command runs on the application's dispatcher thread; Join then waits for
            // Run, which sets the exit event.
            _application.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                _application.EmbeddedUIMain.ExitCommand.Execute(null);
            }));

            _applicationThread.Join();
        }

        private void Run()
        {
            _application = new EmbeddedApplication();
            _application.InstallStartEvent = _installStartEvent;

            _application.Run();
            _installExitEvent.Set();
        }

        private void LogMessage(string message)
        {
            Logger.InfoFormatted(message);
        }
    }
}
