// Stand-in for Silverlight's System.Windows.Resources, a namespace the code imports: it holds the
// type it is known for.
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public Stream Stream { get; set; }
    }
}
