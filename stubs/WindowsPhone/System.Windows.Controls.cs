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
