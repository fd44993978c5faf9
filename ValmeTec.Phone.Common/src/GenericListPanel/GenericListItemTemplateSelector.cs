/*
 * Picks the data template from the item's Type string instead of its CLR type name.
 */
using ValmeTec.Phone.Common.GenericListPanel;

namespace ValmeTec.Phone.Common.GenericListPanel
{
	public class GenericListItemTemplateSelector : TypeTemplateSelector
	{
		protected override void OnContentChanged(object oldContent, object newContent)
		{
			var panelItem = newContent as IGenericListPanelItem;
			// Other content, null included, leaves the previous template in place.
			if (panelItem != null)
			{
				base.ContentTemplate = SelectTemplate(panelItem.Type, this);
			}
		}
	}
}
