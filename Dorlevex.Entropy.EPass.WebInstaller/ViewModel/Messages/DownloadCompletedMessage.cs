using System.ComponentModel.Composition;
using SolmeTix.Events;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages
{
    /// <summary>
    /// Published when the download ends, with the error text if it failed; the main view model treats it as Next.
    /// </summary>
    [Export]
    internal class DownloadCompletedMessage : Event<object>
    {
    }
}
