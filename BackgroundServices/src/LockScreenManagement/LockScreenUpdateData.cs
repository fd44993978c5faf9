/*
 * Data for one lock-screen update: the refresh interval in minutes, the image file name and the
 * bitmap.
 */
using System.Windows.Media.Imaging;

namespace BackgroundServices.LockScreenManagement
{
    public class LockScreenUpdateData
    {
        public int RefreshIntervalInMin { get; set; }
        public string ImageFileName { get; set; }
        public WriteableBitmap Bitmap { get; set; }
    }
}
