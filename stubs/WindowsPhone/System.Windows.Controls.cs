// Stand-in for Silverlight's System.Windows.Controls: the element tree that tile faces are built
// from. Layout and drawing are not rebuilt (see WriteableBitmap).
using System.Collections.ObjectModel;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public UIElementCollection Children { get; } = new UIElementCollection();
    }

    public class Grid : Panel
    {
        public Collection<ColumnDefinition> ColumnDefinitions { get; } = new Collection<ColumnDefinition>();
        public Collection<RowDefinition> RowDefinitions { get; } = new Collection<RowDefinition>();

        /// <summary>Layout is not rebuilt, so the cell an element sits in is not kept.</summary>
        public static void SetColumn(UIElement element, int value)
        {
        }

        public static void SetRow(UIElement element, int value)
        {
        }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class Border : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public double LineHeight { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public FontFamily FontFamily { get; set; }
        public Brush Foreground { get; set; }
    }

    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }
        public Brush Background { get; set; }
    }

    public class UserControl : Control
    {
    }

    /// <summary>An element that shows one piece of content through a template.</summary>
    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get { return content; }
            set
            {
                object old = content;
                content = value;
                OnContentChanged(old, value);
            }
        }

        public DataTemplate ContentTemplate { get; set; }

        protected virtual void OnContentChanged(object oldContent, object newContent)
        {
        }
    }

    /// <summary>
    /// Items with one selected. A change of selection raises SelectionChanged with the item left
    /// and the item selected (null where there is none); setting the selected index again, or one
    /// past the items, changes nothing.
    /// </summary>
    public class Selector : Control
    {
        System.Collections.IEnumerable items;
        int selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public System.Collections.IEnumerable ItemsSource
        {
            get { return items; }
            set
            {
                if (items is System.Collections.Specialized.INotifyCollectionChanged oldItems)
                    oldItems.CollectionChanged -= OnItemsChanged;
                items = value;
                if (items is System.Collections.Specialized.INotifyCollectionChanged newItems)
                    newItems.CollectionChanged += OnItemsChanged;
                selectedIndex = -1;
                OnItemsChanged(this, null);
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex || value >= System.Linq.Enumerable.Count(System.Linq.Enumerable.Cast<object>(items ?? new object[0])))
                    return;
                object removed = SelectedItem;
                selectedIndex = value;
                OnSelectionChanged(new SelectionChangedEventArgs(new System.Collections.Generic.List<object> { removed }));
            }
        }

        public object SelectedItem => selectedIndex >= 0 ? System.Linq.Enumerable.ElementAtOrDefault(System.Linq.Enumerable.Cast<object>(items ?? new object[0]), selectedIndex) : null;

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        /// <summary>The items were set or changed; a selector that always shows an item selects the first here.</summary>
        protected virtual void OnItemsChanged()
        {
        }

        void OnItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => OnItemsChanged();
    }

    public class ListBox : Selector
    {
    }

    /// <summary>A text box; a change of its text raises TextChanged.</summary>
    public class TextBox : Control
    {
        string text;

        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                if (text == value)
                    return;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(System.Collections.IList removedItems)
        {
            RemovedItems = removedItems;
        }

        public System.Collections.IList RemovedItems { get; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }
}

// Namespaces the code imports; each holds the Silverlight type it is known for.
namespace System.Windows.Controls.Primitives
{
    public class Popup : FrameworkElement
    {
    }
}

namespace System.Windows.Shapes
{
    public abstract class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Ellipse : Shape
    {
    }

    public class Rectangle : Shape
    {
    }
}

namespace System.Windows.Ink
{
    public class Stroke
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}
