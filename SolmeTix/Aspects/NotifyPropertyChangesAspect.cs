/*
 * Raises PropertyChanging and PropertyChanged on behalf of an owner object when asked by property
 * name.
 */
using System.ComponentModel;

namespace SolmeTix.Aspects
{
    public class NotifyPropertyChangesAspect<T> : Aspect<T>, INotifyPropertyChangedExtended, INotifyPropertyChangingExtended
    {
        public NotifyPropertyChangesAspect(T owner) :base(owner) {}
        
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

    	public void OnPropertyChanged(string propertyName)
    	{
			// Handlers receive Owner as the sender, not the aspect, and nothing is raised when
			// there are no subscribers.
			if (PropertyChanged != null)
				PropertyChanged(Owner, new PropertyChangedEventArgs(propertyName));
		}

    	public void OnPropertyChanging(string propertyName)
    	{
			if (PropertyChanging != null)
				PropertyChanging(Owner, new PropertyChangingEventArgs(propertyName));
		}
    }
}
