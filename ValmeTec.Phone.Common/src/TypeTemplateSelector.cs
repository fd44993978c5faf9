/*
 * Content control that picks its data template by using the content's type name as a resource key,
 * searching its own resources, then up the visual tree, then the application resources.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValmeTec.Phone.Common
{
	public class TypeTemplateSelector : ContentControl
	{
		protected override void OnContentChanged(object oldContent, object newContent)
		{
			// Null content clears the template. The short type name, not the full name, is the key.
			base.ContentTemplate = newContent == null ? null : SelectTemplate(newContent.GetType().Name, this);
		}

		/// <summary>
		/// Walks up through VisualTreeHelper.GetParent; an element outside a visual tree has a null
		/// parent and goes straight to application resources. No match throws KeyNotFoundException;
		/// a non-template resource under the key fails the cast.
		/// </summary>
		protected DataTemplate SelectTemplate(string identifier, DependencyObject item)
		{
			if (item != null)
			{
				// Ancestors that are not FrameworkElements are skipped.
				var elem = item as FrameworkElement;
				if (elem != null && elem.Resources.Contains(identifier))
				{
					return (DataTemplate)elem.Resources[identifier];
				}

				return SelectTemplate(identifier, VisualTreeHelper.GetParent(item));
			}
			else
			{
				if (Application.Current.Resources.Contains(identifier))
				{
					return (DataTemplate)Application.Current.Resources[identifier];
				}
				else
				{
					throw new KeyNotFoundException(string.Format(CultureInfo.CurrentUICulture, "No template found for key {0}", identifier));
				}
			}
		}
	}
}
