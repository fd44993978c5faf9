/*
 * Code-behind for a resource dictionary whose list template adjusts itself once loaded. When the
 * LongListSelector raises Loaded, List_Loaded scrolls to the panel's ProminentItem, finds the
 * first ScrollBar inside the list, shifts it horizontally by an offset taken from the list's
 * resources, and colours it from the application's resources. The offset comes from "Pivot
 * ScrollXTranslate" when the list sits inside a Pivot, and from "Panorama ScrollXTranslate"
 * otherwise.
 */
namespace ValmeTec.Phone.Common.GenericListPanel.Views
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using Platform.Logging;

    public partial class GenericListPanelTemplate : ResourceDictionary
    {
        /// <summary>
        /// Resolved once for the type and shared by every instance.
        /// </summary>
        private static readonly ILoggingService logger = ApplicationService.Container.Resolve<ILoggingService, System.Type>(typeof(GenericListPanelTemplate));

        public GenericListPanelTemplate()
        {
            this.InitializeComponent();
        }

        private void List_Loaded(object sender, RoutedEventArgs e)
        {
            var list = sender as Microsoft.Phone.Controls.LongListSelector;
            // The list's DataContext is expected to be the GenericListPanel itself, which serves
            // as its view model.
            var viewModel = list.DataContext as GenericListPanel;
            if (viewModel.ProminentItem != null)
            {
                list.ScrollTo(viewModel.ProminentItem);
            }

            var child = FindChild<ScrollBar>(list);
            double scrollXTranslate = (double)list.Resources["Panorama ScrollXTranslate"];
            if (FindParent<Microsoft.Phone.Controls.Pivot>(list) != null)
            {
                scrollXTranslate = (double)list.Resources["Pivot ScrollXTranslate"];
            }

            child.RenderTransform = new CompositeTransform { TranslateX = scrollXTranslate };
            child.Background = Application.Current.Resources["ScrollbarColor"] as Brush;

            logger.LogPerf("GenericListPanel load finished");
        }

        /// <summary>
        /// Walks up the visual tree recursively; at the root the parent is null, and the next call
        /// returns null.
        /// </summary>
        private static T FindParent<T>(DependencyObject elem) where T : class
        {
            if (elem == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(elem);
            if (parent is T)
            {
                return parent as T;
            }
            else
            {
                return FindParent<T>(parent);
            }
        }

        /// <summary>
        /// Checks every direct child first, then searches each child's subtree in order. So a
        /// ScrollBar at depth 3 under child 0 is returned before one at depth 2 under child 1.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : class
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            IList<DependencyObject> search = new List<DependencyObject>();
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child as T != null)
                {
                    return child as T;
                }
                else
                {
                    search.Add(child);
                }
            }

            for (int i = 0; i < childCount; i++)
            {
                T child = FindChild<T>(search[i]);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }
    }
}
