// Stand-in for WPF's System.Windows.Input.CommandManager (PresentationCore), which is absent where
// WPF is absent (Mono): only the two members the installer uses. Compiled into
// Dorlevex.Entropy.EPass.WebInstaller only when not building on Windows (stubs/).
using System;

namespace System.Windows.Input
{
    public static class CommandManager
    {
        /// <summary>
        /// Raised by InvalidateRequerySuggested, so that commands query CanExecute again.
        /// </summary>
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested()
        {
            var handler = RequerySuggested;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }
    }
}
