/*
 * Observable list of panel items with a header item whose replacement raises a PropertyChanged
 * notification, so bound group headers update.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ValmeTec.Phone.Common.GenericListPanel.Models
{
	public class GenericListPanelItemGroup : ObservableCollection<IGenericListPanelItem>
	{
		private IGenericListPanelItem groupHeader;

		public IGenericListPanelItem GroupHeader
		{
			get
			{
				return this.groupHeader;
			}

			set
			{
				this.groupHeader = value;
				// Raised on every set, even when the same header is assigned again.
				this.OnPropertyChanged(new PropertyChangedEventArgs("GroupHeader"));
			}
		}

		public GenericListPanelItemGroup(IGenericListPanelItem header)
		{
			this.GroupHeader = header;
		}		
	}
}
