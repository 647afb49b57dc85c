/*
 * Holds the state of a modal prompt: message, caption, the requested button set and the user's
 * answer, reported back through DialogResult and the close request inherited from
 * WorkspaceViewModel.
 */
using System.Windows.Input;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel
{
    public class DialogViewModel : WorkspaceViewModel
    {
        public DialogViewModel()
        {
            // Starts as false, so closing the dialog by any route other than AcceptCommand reads
            // as a refusal.
            DialogResult = false;
            DialogCaption = "Внимание";
            // Both commands set DialogResult before executing CloseCommand, so a RequestClose
            // handler already sees the final answer.
            AcceptCommand = new RelayCommand(o =>
                                                 {
                                                     DialogResult = true;
                                                     CloseCommand.Execute(null);
                                                 });
            CancelCommand = new RelayCommand(o =>
                                                 {
                                                     DialogResult = false;
                                                     CloseCommand.Execute(null);
                                                 });
        }

        public string Message { get; set; }

        public bool DialogResult { get; set; }
        public ICommand AcceptCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string DialogCaption { get; set; }

        public DialogButtons Buttons { get; set; }

        public enum DialogButtons
        {
            OkCancel,
            Ok,
            YesNo,
            YesNoCancel
        }
    }
}
