/*
 * Event carrying error text; the settings controller publishes its validation failures on it.
 */
using System.ComponentModel.Composition;
using SolmeTix.Events;

namespace Dorlevex.Entropy.EPass.WebInstaller.ViewModel.Messages
{
    [Export]
    public class ShowErrorMessage : Event<string>
    {        
    }
}
