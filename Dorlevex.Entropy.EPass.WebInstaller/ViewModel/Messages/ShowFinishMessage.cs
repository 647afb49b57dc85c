/*
 * Event that moves the view to the finish page; its payload is error text, or null on success.
 */
using System.ComponentModel.Composition;
using SolmeTix.Events;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages
{
    [Export]
    public class ShowFinishMessage : Event<string>
    {        
    }
}
