/*
 * Extends INotifyPropertyChanged with a public OnPropertyChanged entry point that takes a property
 * name.
 */
using System.ComponentModel;

namespace SolmeTix.Aspects
{
    public interface INotifyPropertyChangedExtended : INotifyPropertyChanged
    {
        void OnPropertyChanged(string propertyName);
    }
}
