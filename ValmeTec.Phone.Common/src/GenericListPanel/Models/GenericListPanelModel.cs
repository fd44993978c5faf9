/*
 * Describes a whole list panel: header and footer text, grouped items, one prominent item, plus
 * MaxAge and Etag values.
 */
using ValmeTec.Phone.Common.GenericListPanel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ValmeTec.Phone.Common.GenericListPanel.Models
{
	public class GenericListPanelModel
	{
		public string Header { get; set; }

		public string Footer { get; set; }

		public ObservableCollection<GenericListPanelItemGroup> ItemGroups { get; set; }

		public IGenericListPanelItem ProminentItem { get; set; }

		public int MaxAge { get; set; }

		public string Etag { get; set; }

		/// <summary>
		/// Defaults are MaxAge -1 and an empty Etag; ItemGroups stays null until assigned.
		/// </summary>
		public GenericListPanelModel() {
			MaxAge = -1;
			Etag = string.Empty;
		}
	}
}
