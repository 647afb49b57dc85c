using System;
using System.Windows.Input;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute) : this(execute, null) { }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// This keeps the debugger from stepping into the predicate call on every requery.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { 
                // Commands with no predicate can always execute, so they never subscribe to the
                // global RequerySuggested event.
                if(_canExecute != null)
                    CommandManager.RequerySuggested += value; 
            }
            remove {
                if(_canExecute != null)
                    CommandManager.RequerySuggested -= value; 
            }
        }

        public void Execute(object parameter)
        {
            if(_execute != null)
                _execute(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // This requeries every command, not only this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
