/*
 * Pins, unpins and checks a start tile for a page, described by Title, QueryString and IconUrl.
 */
namespace ValmeTec.Phone.Common
{
    using System;
    using Microsoft.Phone.Shell;
    using ValmeTec.Phone.Common.Utils;

    public interface ITileManager
    {
        string Title { get; set; }
        Uri QueryString { get; }
        Uri IconUrl { get; }

        bool PinPage();
        bool UnpinPage();
        bool IsPagePinned();
    }
}
