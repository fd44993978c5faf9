// Stand-in for Silverlight's System.Windows.Controls: the element tree that tile faces are built
// from. Layout and drawing are not rebuilt (see WriteableBitmap).
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
    }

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

    /// <summary>An element that shows one piece of content through a template.</summary>
    public class ContentControl : FrameworkElement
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
