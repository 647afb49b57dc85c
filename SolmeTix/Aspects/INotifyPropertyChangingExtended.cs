/*
 * Extends INotifyPropertyChanging with a public OnPropertyChanging entry point that takes a
 * property name.
 */
using System.ComponentModel;

namespace SolmeTix.Aspects
{
    public interface INotifyPropertyChangingExtended : INotifyPropertyChanging
    {
        void OnPropertyChanging(string propertyName);
    }
}
