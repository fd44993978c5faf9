// Stand-in for Silverlight's DesignerProperties: the app never runs inside a designer here.
using System.Windows;

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool => false;

        public static bool GetIsInDesignMode(DependencyObject element) => false;
    }
}
