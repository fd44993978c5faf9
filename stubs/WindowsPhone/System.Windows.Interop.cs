// Stand-in for Silverlight's plug-in host (System.Windows.Interop): the screen's scale factor (the
// phone's 480x800 base, 100) and the debug settings.
namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
        public Content Content { get; } = new Content();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Content
    {
        public int ScaleFactor { get; set; } = 100;
    }
}
