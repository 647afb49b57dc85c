/*
 * Event that switches to destination folder selection and carries the shared Settings instance.
 */
using System.ComponentModel.Composition;
using SolmeTix.Events;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages
{
    [Export]
    public class ShowSelectFolderMessage : Event<object>
    {        
    }
}
