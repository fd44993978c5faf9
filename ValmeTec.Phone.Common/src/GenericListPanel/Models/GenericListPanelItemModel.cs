/*
 * Settable implementation of IGenericListPanelItem; Type is the key
 * GenericListItemTemplateSelector uses for its template.
 */
namespace ValmeTec.Phone.Common.GenericListPanel.Models
{
	public class GenericListPanelItemModel : IGenericListPanelItem
	{
		public string Type { get; set; }
		public object Data { get; set; }
		public string TargetUri { get; set; }
		public long HashCode { get; set; }
	}
}
