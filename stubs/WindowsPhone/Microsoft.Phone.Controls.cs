// Stand-in for the phone's Microsoft.Phone.Controls: the app's root frame (only what is called).
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : FrameworkElement
    {
    }
}
