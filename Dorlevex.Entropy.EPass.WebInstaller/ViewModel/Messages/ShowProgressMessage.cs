/*
 * Event that shows download progress and carries the DownloadFiles instance.
 */
using System.ComponentModel.Composition;
using SolmeTix.Events;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages
{
    [Export]
    public class ShowProgressMessage : Event<object>
    {        
    }
}
