/*
 * Base for view models: subclasses call OnPropertyChanged with a property name so bound views
 * refresh.
 */
using System.ComponentModel;

namespace SelviRex.ViewModels
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		protected void OnPropertyChanged(string propertyName)
		{
			// Skipped when nothing subscribes.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
