/*
 * Holds one bindable flag, ShowDetails, and raises its change notice on every set.
 */
using WelreTro.Core;

namespace WelreTro.ViewModel
{
	public class ContainerViewModel : NotifyPropertyChanged
	{
		private bool _showDetails;
		
		public bool ShowDetails
		{
			get { return _showDetails; }
			set 
			{
				_showDetails = value;
				OnPropertyChanged("ShowDetails");
			}
		}

		public ContainerViewModel()
		{
		}
	}
}
