/*
 * Adds a close request to view models: CloseCommand raises RequestClose, and whoever owns the view
 * handles that event to close it.
 */
using System;
using System.Windows.Input;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    /// <summary>
    /// Предоставляет базовый класс для рабочих областей.
    /// </summary>
    public abstract class WorkspaceViewModel : ViewModelBase
    {
        private RelayCommand _closeCommand;
        private bool _isSelected;

        protected WorkspaceViewModel()
        {
        }

        public ICommand CloseCommand
        {
            get
            {
                // Created on first read and cached, so every binding shares one command.
                if (_closeCommand == null)
                {
                    _closeCommand = new RelayCommand(param => OnRequestClose());
                }
                return _closeCommand;
            }
        }

        public event EventHandler RequestClose;

        /// <summary>
        /// Derived types can override this to run code when closing; an override that skips the
        /// base call raises no event.
        /// </summary>
        protected virtual void OnRequestClose()
        {
            EventHandler handler = RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
