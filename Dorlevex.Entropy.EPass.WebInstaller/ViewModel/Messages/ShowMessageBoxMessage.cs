/*
 * Event carrying a dialog view model to display; the publisher reads its DialogResult right after
 * publishing.
 */
using System.ComponentModel.Composition;
using SolmeTix.Events;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages
{
    [Export]
    public class ShowMessageBoxMessage : Event<DialogViewModel>
    {
        [Import]
        public static ShowMessageBoxMessage Instance = new ShowMessageBoxMessage();
    }
}
